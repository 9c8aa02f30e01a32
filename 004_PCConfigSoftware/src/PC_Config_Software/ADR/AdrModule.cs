/*
 * Reads and writes ADR configuration as XML. An "ADR" element holds one "AdrServer" element per
 * server, and each server holds its "AdrObject" children. Loading builds view models from
 * attributes and keeps the constructor defaults wherever an attribute is missing. Saving always
 * writes every attribute, with UndefinedData encoded as Base64 so opaque bytes survive a round
 * trip. LoadAdrServersFromXml is an iterator, so nothing is parsed until its result is enumerated,
 * and each enumeration builds new view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using PC_Config_Software.App;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.FrescoFileUtilities;

namespace PC_Config_Software.ADR
{
    public static class AdrModule
    {
        public const string AdrXmlNodeName = "ADR";
        private const string AdrServerXmlNodeName = "AdrServer";
        public const string AdrObjectXmlNodeName = "AdrObject";

        public static AdrObjectViewModel LoadAdrObjectsFromXml(
          XmlNode xmlNode,
          AdrServerConfigurationViewModel parent,
          SystemDataModel systemData)
        {
            // A missing Id yields 0.
            ushort result = 0;
            if (xmlNode.Attributes["Id"] != null)
                result = Convert.ToUInt16(xmlNode.Attributes["Id"].Value);
            AdrObjectViewModel adrObjectViewModel = new AdrObjectViewModel(result, parent, systemData);
            FirmwareControlType2 result1;
            if (xmlNode.Attributes["ObjectType"] != null)
                adrObjectViewModel.ObjectType = !Enum.TryParse<FirmwareControlType2>(xmlNode.Attributes["ObjectType"].Value, out result1) ? FirmwareControlType2.Zone : result1;
            if (xmlNode.Attributes["ZoneId"] != null)
                adrObjectViewModel.ZoneId = Convert.ToUInt32(xmlNode.Attributes["ZoneId"].Value);
            if (xmlNode.Attributes["GroupId"] != null)
                adrObjectViewModel.GroupId = Convert.ToUInt32(xmlNode.Attributes["GroupId"].Value);
            if (xmlNode.Attributes["LowPercentage"] != null)
                adrObjectViewModel.LowPercentage = Convert.ToByte(xmlNode.Attributes["LowPercentage"].Value);
            if (xmlNode.Attributes["MediumPercentage"] != null)
                adrObjectViewModel.MediumPercentage = Convert.ToByte(xmlNode.Attributes["MediumPercentage"].Value);
            if (xmlNode.Attributes["HighPercentage"] != null)
                adrObjectViewModel.HighPercentage = Convert.ToByte(xmlNode.Attributes["HighPercentage"].Value);
            if (xmlNode.Attributes["UndefinedData"] != null)
                adrObjectViewModel.UndefinedData = Convert.FromBase64String(xmlNode.Attributes["UndefinedData"].Value);
            return adrObjectViewModel;
        }

        public static IEnumerable<AdrServerConfigurationViewModel> LoadAdrServersFromXml(
          XmlNode xmlNode,
          SystemDataModel systemData)
        {
            // Every child node of xmlNode is read as one server, whatever its element name.
            foreach (XmlNode xmlNode1 in xmlNode.ChildNodes)
            {
                AdrServerConfigurationViewModel configServerViewModel = new AdrServerConfigurationViewModel(systemData);
                // "./AdrObject" selects only direct children. Objects are created with this server
                // as their parent and added before the server's own attributes are applied.
                foreach (AdrObjectViewModel adr in xmlNode1.SelectNodes("./AdrObject").OfType<XmlNode>()
                    .Map(x => LoadAdrObjectsFromXml(x, configServerViewModel, systemData)))
                    configServerViewModel.Add(adr);
                if (xmlNode1.Attributes["NetworkId"] != null)
                    configServerViewModel.NetworkId = Convert.ToByte(xmlNode1.Attributes["NetworkId"].Value);
                if (xmlNode1.Attributes["BACnetDeviceId"] != null)
                    configServerViewModel.BACnetDeviceId = Convert.ToUInt32(xmlNode1.Attributes["BACnetDeviceId"].Value);
                if (xmlNode1.Attributes["UndefinedData"] != null)
                    configServerViewModel.UndefinedData = Convert.FromBase64String(xmlNode1.Attributes["UndefinedData"].Value);
                // The value is produced lazily, so a malformed server only throws when the
                // enumeration reaches it.
                yield return configServerViewModel;
            }
        }

        public static void SaveAdrObjectsToXml(XmlWriter writer, AdrObjectViewModel adr)
        {
            writer.WriteStartElement(AdrObjectXmlNodeName);
            writer.WriteAttributeString("Id", adr.Id.ToString());
            // The enum is written by name, which the loader's Enum.TryParse reads back.
            writer.WriteAttributeString("ObjectType", adr.ObjectType.ToString());
            writer.WriteAttributeString("ZoneId", adr.ZoneId.ToString());
            writer.WriteAttributeString("GroupId", adr.GroupId.ToString());
            writer.WriteAttributeString("LowPercentage", adr.LowPercentage.ToString());
            writer.WriteAttributeString("MediumPercentage", adr.MediumPercentage.ToString());
            writer.WriteAttributeString("HighPercentage", adr.HighPercentage.ToString());
            // An empty array writes an empty attribute, and Convert.FromBase64String turns that
            // back into an empty array on load.
            writer.WriteAttributeString("UndefinedData", Convert.ToBase64String(adr.UndefinedData).ToString());
            writer.WriteEndElement();
        }

        public static void SaveAdrServersToXml(XmlWriter writer,
          IEnumerable<AdrServerConfigurationViewModel> servers)
        {
            // The ADR wrapper is written even when there are no servers, giving an empty element.
            writer.WriteStartElement(AdrXmlNodeName);
            foreach (AdrServerConfigurationViewModel adrServer in servers)
            {
                writer.WriteStartElement(AdrServerXmlNodeName);
                writer.WriteAttributeString("NetworkId", adrServer.NetworkId.ToString());
                writer.WriteAttributeString("BACnetDeviceId", adrServer.BACnetDeviceId.ToString());
                writer.WriteAttributeString("UndefinedData", Convert.ToBase64String(adrServer.UndefinedData).ToString());
                // Objects are written inside the server element before its end tag, which matches
                // the loader's "./AdrObject" query.
                foreach (AdrObjectViewModel adr in adrServer.AdrObjectViews)
                    SaveAdrObjectsToXml(writer, adr);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
