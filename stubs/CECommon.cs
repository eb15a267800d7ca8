// Stand-in for the host's CECommon library (namespace CECommon): only what this activity calls.
using System;
using System.Xml;

namespace CECommon
{
    public enum ExecutingAssembly
    {
        /// <summary>The unattended workflow service.</summary>
        Automating,
        /// <summary>The interactive program, which has the scripting assembly loaded already.</summary>
        Designer
    }

    public static class Global
    {
        public static ExecutingAssembly ExecutingAssembly { get; set; }
    }

    public static class SettingsLoader
    {
        /// <summary>
        /// Reads the child element <paramref name="name"/> as an int. A missing element gives 0 when
        /// optional, else an exception naming the setting.
        /// </summary>
        public static int LoadInteger(XmlNode xnMain, string name, bool optional)
        {
            XmlNode xnValue = xnMain.SelectSingleNode(name);
            if (xnValue != null)
                return int.Parse(xnValue.InnerText);
            if (optional)
                return 0;
            throw new Exception("Setting '" + name + "' is missing");
        }
    }

    public class ValidateResult
    {
        public ValidateResult(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public enum RulePasteLogic
    {
        Add,
        AddWithNewName,
        Overwrite
    }
}
