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
            // By default each document forms its own group, and the page limit is off. A limit of
            // zero or less disables that check.
            MaxDocumentCount = 1;
            MaxPageCount = 0;
        }

        public int MaxDocumentCount { get; set; }

        public int MaxPageCount { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = base.SaveToXml(xml);

            XmlElement xnLogging = xml.CreateElement("MaxDocumentCount");
            xnLogging.InnerText = MaxDocumentCount.ToString();
            xnMain.AppendChild(xnLogging);

            xnLogging = xml.CreateElement("MaxPageCount");
            xnLogging.InnerText = MaxPageCount.ToString();
            xnMain.AppendChild(xnLogging);

            return xnMain;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            MaxDocumentCount = CECommon.SettingsLoader.LoadInteger(xnMain, "MaxDocumentCount", optional);
            MaxPageCount = CECommon.SettingsLoader.LoadInteger(xnMain, "MaxPageCount", optional);

            return this;
        }
    }
}
