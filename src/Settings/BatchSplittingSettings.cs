/*
 * Holds the batch splitting settings, the split type plus a type-specific settings object, and
 * writes them to and reads them from XML. Each assignment of a known type replaces
 * BatchSplittingTypeObject with a new default instance. For that reason LoadFromXml sets the type
 * first and only then loads the inner values into that fresh object.
 */
using CECommon.Interfaces;
using CECommon.Settings;
using System;
using System.Xml;

namespace CEActBatchSplitting.Settings
{
    [Serializable]
    public class BatchSplittingSettings : SettingsProfile
    {
        BatchSplittingTypes batchSplittingType;

        public BatchSplittingTypes BatchSplittingType
        {
            get
            {
                return batchSplittingType;
            }
            // Assigning any value, even the current one, discards the earlier type object and its
            // values. An unknown value throws only after the field has been stored.
            set
            {
                batchSplittingType = value;
                switch (batchSplittingType)
                {                  
                    case BatchSplittingTypes.Fixed:
                        BatchSplittingTypeObject = new BatchSplittingTypeFixedCount();
                        break;

                    case BatchSplittingTypes.Script:
                        BatchSplittingTypeObject = new BatchSplittingTypeScript();
                        break;

                    default:
                        throw new Exception("Unknown batch spliting type: " + batchSplittingType.ToString());
                }
            }
        }

        public ActivityProcessType BatchSplittingTypeObject { get; set; }

        /// <summary>
        /// The name form of the type. Enum.Parse throws on a name not in BatchSplittingTypes; a
        /// valid name then goes through the setter above.
        /// </summary>
        public string BatchSplittingTypeString
        {
            get
            {
                return BatchSplittingType.ToString();
            }
            set
            {
                BatchSplittingType = (BatchSplittingTypes)Enum.Parse(typeof(BatchSplittingTypes), value);
            }
        }
        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = xml.CreateElement(this.GetType().FullName);
            xnMain = SaveBaseToXml(xml, xnMain);

            XmlElement xnType = xml.CreateElement("BatchSplittingType");
            // The type is stored as its integer value, for example Script as 1, to match the
            // LoadInteger read in LoadFromXml.
            xnType.InnerText = ((int)BatchSplittingType).ToString();
            xnMain.AppendChild(xnType);
                        
            xnMain.AppendChild(BatchSplittingTypeObject.SaveToXml(xml));
            return xnMain;
        }

        public override ISettingsObject LoadFromXml(XmlNode xnMain, bool optional)
        {
            LoadBaseToXml(xnMain);
            BatchSplittingType = (BatchSplittingTypes)CECommon.SettingsLoader.LoadInteger(xnMain, "BatchSplittingType", optional);

            // now load the inner type
            XmlNode xnInner = xnMain.SelectSingleNode("ActivityProcessType");
            // Without this child the defaults of the newly created type object remain.
            if (xnInner != null)
                BatchSplittingTypeObject.LoadFromXml(xnInner, optional);

            return this;
        }
    }
}
