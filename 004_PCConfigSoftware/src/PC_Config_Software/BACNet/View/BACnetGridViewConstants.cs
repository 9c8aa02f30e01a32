namespace PC_Config_Software.BACNet.View
{
    /// <summary>
    /// Gets the localized column header names shown in the grid view on the BACnet Table.
    /// </summary>
    public static class BACnetGridViewConstants
    {
        /// <summary>
        /// The object identifier header name
        /// </summary>
        public const string ObjectIDHeaderName = "BACnet Object ID";

        /// <summary>
        /// The object type header name
        /// </summary>
        public const string BACnetObjectTypeHeaderName = "BACnet Object Type";

        /// <summary>
        /// The mapping type header name
        /// </summary>
        public const string MappingTypeHeaderName = "Mapping Type";

        /// <summary>
        /// The object type header name
        /// </summary>
        public const string ObjectTypeHeaderName = "Object Type";

        /// <summary>
        /// The controller containing script header name
        /// </summary>
        public const string ControllerContainingScriptHeaderName = "Controller Containing Script";

        /// <summary>
        /// The room containing scene header name
        /// </summary>
        public const string RoomContainingSceneHeaderName = "Room Containing Scene";

        /// <summary>
        /// The object name header name
        /// </summary>
        public const string ObjectNameHeaderName = "Object Name";
    }
}
