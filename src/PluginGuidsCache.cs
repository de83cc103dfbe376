using System;

namespace Cyrofen.GoldenGate.PSPClassic
{
    /// <summary>
    /// PluginGuidsCache that defines a list guids of MO basic plugins
    /// For convenient use, the list has included Third Party plugins for MO
    /// </summary>
    public static class PluginGuidsCache
    {
        #region Any plugin

        /// <summary>
        /// The guid for Media Organizer plugin
        /// </summary>
        internal static Guid MediaOrganizerGuid = new Guid("{15CBF982-B9C4-458f-9BF9-70C75BCC2BB2}");

        #endregion

        /// <summary>
        /// The guid for PSP Classic plugin
        /// </summary>
        internal static Guid PSPClassicGuid = new Guid("{A4C9AE3F-0FEF-4682-A0C5-F6217CD2A9FA}");

        #region External email plugin
        /// <summary>
        /// The guid for ImageExpress Fix plugin
        /// </summary>
        internal static Guid ImageExpressFixGuid = new Guid("{547F4B32-E327-4a39-B02A-D9900F65CDDA}");
        /// <summary>
        /// The guid for Email plugin
        /// </summary>
        internal static Guid EmailGuid = new Guid("{02EBE46D-CBF1-4b65-A5F2-F3E29DB1E7F3}");
        #endregion
        #region External share plugin
        /// <summary>
        /// The guid for Flickr plugin
        /// </summary>
        internal static Guid FlickrGuid = new Guid("{EA7B772A-BC2F-42ef-AEAB-0A5DD46888A8}");

        /// <summary>
        /// The guid for Facebook plugin
        /// </summary>
        internal static Guid FacebookGuid = new Guid("{230821A9-2C65-49df-BE91-820E3C4373AB}");
        #endregion
        #region External create plugin

        /// <summary>
        /// The guid for PhotoPrint plugin
        /// </summary>
        internal static Guid PhotoPrintGuid = new Guid("{DB60E3F4-D705-4500-9AE1-3E619AB9C43D}");

        /// <summary>
        /// The guid for PhotoBook plugin
        /// </summary>
        internal static Guid PhotoBookGuid = new Guid("{EE7559EC-88EB-4f1d-BDCA-4B4FBCE8DA58}");
        
        /// <summary>
        /// The guid for Calendar plugin
        /// </summary>
        internal static Guid CalendarGuid = new Guid("{F7264BA1-733A-4c27-AAB6-DF1816DBE470}");

        /// <summary>
        /// The guid for Card plugin
        /// </summary>
        internal static Guid CardGuid = new Guid("{C685C9D9-91FE-4379-A9AD-019A73078A14}");

        /// <summary>
        /// The guid for Collage plugin
        /// </summary>
        internal static Guid CollageGuid = new Guid("{45672A03-4708-4211-A657-B9252C06FB9A}");

        /// <summary>
        /// The guid for SlideShow plugin
        /// </summary>
        internal static Guid SlideShowGuid = new Guid("{D5E80E69-0D11-45e0-A922-DFD01D9A133F}");        
        #endregion
    }
}
