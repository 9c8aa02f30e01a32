/*
 * Defines the byte codes for firmware object types from 0x00 to 0x1E, with a type converter
 * attached for conversions through TypeDescriptor. Unlike the other described enums in this code,
 * its members carry no Description attributes, and each code is written out in hex so the values
 * stay fixed.
 */
using System.ComponentModel;
using System.Security.Policy;
using FrescoUI.Utility;

namespace PC_Config_Software.Utility
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum FirmwareObjType : byte
    {
        OBJ_TYPE_NONE					    = 0x00,
        OBJ_TYPE_ZONE					    = 0x01,
        OBJ_TYPE_GROUP					    = 0x02,
        OBJ_TYPE_CHANNEL				    = 0x03,
        OBJ_TYPE_SCENE					    = 0x04,
        OBJ_TYPE_INPUT					    = 0x05,
        OBJ_TYPE_LINK					    = 0x06,
        OBJ_TYPE_ROOM					    = 0x07,
        OBJ_TYPE_SLIDER					    = 0x08,
        OBJ_TYPE_AREA					    = 0x09,
        OBJ_TYPE_OUTPUT                     = 0x0A,
        OBJ_TYPE_DMX_OUTPUT                 = 0x0B,
        OBJ_TYPE_DEVICE				        = 0x0C,
        OBJ_TYPE_SCHEDULE			        = 0x0D,
        OBJ_TYPE_GUI					    = 0x0E,
        OBJ_TYPE_ROOM_CHANNEL			    = 0x0F,
        OBJ_TYPE_ROOM_SCENE				    = 0x10,
        OBJ_TYPE_CONTROLLER				    = 0x11,
        OBJ_TYPE_FILE					    = 0x12,
        OBJ_TYPE_ASSIGNMENT				    = 0x13,
        OBJ_TYPE_EVENT					    = 0x14,
        OBJ_TYPE_COV					    = 0x15,
        OBJ_TYPE_BACNET_COV				    = 0x16,
        OBJ_TYPE_VARIABLE				    = 0x17,
        OBJ_TYPE_TIMER					    = 0x18,
        OBJ_TYPE_SCRIPT					    = 0x19,
        OBJ_TYPE_BACNET_DEVICE			    = 0x1A,
        OBJ_TYPE_BACNET_OUTPUT			    = 0x1B,
        OBJ_TYPE_BACNET_OUTPUT_COV		    = 0x1C,
        OBJ_TYPE_BACNET_OBJECT				= 0x1D,
        /// <summary>
        /// OBJ_TYPE_LAST is one past the highest real type 0x1D, so its value 0x1E equals the count
        /// of codes below it, 30.
        /// </summary>
        OBJ_TYPE_LAST					    = 0x1E
    }
}
