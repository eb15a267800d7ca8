// Stand-in for the host's CECommon library (namespace CECommon.Settings): only what this activity calls.
using CECommon.Interfaces;
using System;
using System.Collections.Generic;
using System.Xml;

namespace CECommon.Settings
{
    [Serializable]
    public abstract class SettingsProfile : ISettingsObject
    {
        public Guid ProjectId { get; set; }

        public abstract XmlElement SaveToXml(XmlDocument xml);

        public abstract ISettingsObject LoadFromXml(XmlNode xnMain, bool optional);

        protected XmlElement SaveBaseToXml(XmlDocument xml, XmlElement xnMain)
        {
            XmlElement xnProject = xml.CreateElement("ProjectId");
            xnProject.InnerText = ProjectId.ToString();
            xnMain.AppendChild(xnProject);
            return xnMain;
        }

        protected void LoadBaseToXml(XmlNode xnMain)
        {
            XmlNode xnProject = xnMain.SelectSingleNode("ProjectId");
            if (xnProject != null)
                ProjectId = Guid.Parse(xnProject.InnerText);
        }
    }

    [Serializable]
    public class ActivityProcessType
    {
        public virtual XmlElement SaveToXml(XmlDocument xml)
        {
            return xml.CreateElement("ActivityProcessType");
        }

        public virtual ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            return this;
        }
    }

    [Serializable]
    public abstract class ActivityProcessTypeScript : ActivityProcessType
    {
        public string ScriptClass { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = base.SaveToXml(xml);
            XmlElement xnClass = xml.CreateElement("ScriptClass");
            xnClass.InnerText = ScriptClass;
            xnMain.AppendChild(xnClass);
            return xnMain;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);
            ScriptClass = xnMain.SelectSingleNode("ScriptClass")?.InnerText;
            return this;
        }

        public abstract List<ValidateResult> Validate();

        public abstract void StoreItems();

        public abstract void UnStoreItems();

        public abstract void UpdateFromStored(RulePasteLogic logic);
    }
}
