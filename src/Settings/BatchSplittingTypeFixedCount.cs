/*
 * Fixed split limits with XML round-tripping. By default each group gets one document and pages
 * are unlimited, since BatchSplitter ignores a limit of zero or less.
 */
using CECommon.Settings;
using System;
using System.Xml;

namespace CEActBatchSplitting.Settings
{
    [Serializable]    
    public class BatchSplittingTypeFixedCount : ActivityProcessType
    {
        public BatchSplittingTypeFixedCount() : base()
        {
            MaxDocumentCount = 1;
            MaxPageCount = 0;
        }

        public int MaxDocumentCount { get; set; }

        public int MaxPageCount { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = base.SaveToXml(xml);

            XmlElement xnCount = xml.CreateElement("MaxDocumentCount");
            xnCount.InnerText = MaxDocumentCount.ToString();
            xnMain.AppendChild(xnCount);

            xnCount = xml.CreateElement("MaxPageCount");
            xnCount.InnerText = MaxPageCount.ToString();
            xnMain.AppendChild(xnCount);

            return xnMain;
        }

        /// <summary>
        /// Both limits are read after the base settings, under the same element names that
        /// SaveToXml writes.
        /// </summary>
        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            MaxDocumentCount = CECommon.SettingsLoader.LoadInteger(xnMain, "MaxDocumentCount", optional);
            MaxPageCount = CECommon.SettingsLoader.LoadInteger(xnMain, "MaxPageCount", optional);

            return this;
        }
    }
}
