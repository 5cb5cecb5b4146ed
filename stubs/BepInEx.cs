// Stand-in for BepInEx, the plug-in loader: the plug-in attribute, base class, config file and log.
using System;
using System.IO;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public string GUID, Name;

        /// <summary>
        /// Version is dropped here; BepInEx keeps it on the attribute.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected Configuration.ConfigFile Config;
        protected Logging.ManualLogSource Logger;

        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Config = new Configuration.ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
            Logger = new Logging.ManualLogSource(info.Name);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        string m_path;

        public ConfigFile(string path)
        {
            m_path = path;
        }

        /// <summary>
        /// Bind here only reads the file; BepInEx also writes the bound entry to it.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntry<T> entry = new ConfigEntry<T> { Value = defaultValue };
            string current = null;
            foreach (string line in File.Exists(m_path) ? File.ReadAllLines(m_path) : new string[0])
            {
                string[] pair = line.Split('=');
                if (line.Trim().StartsWith("[")) { current = line.Trim().Trim('[', ']'); }
                else if (current == section && pair.Length == 2 && pair[0].Trim() == key)
                {
                    entry.Value = (T)Convert.ChangeType(pair[1].Trim(), typeof(T));
                }
            }
            return entry;
        }
    }

    public class ConfigEntry<T>
    {
        public T Value;
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        string m_name;

        public ManualLogSource(string name)
        {
            m_name = name;
        }

        public void LogInfo(object data)
        {
            Console.WriteLine("[Info   :" + m_name + "] " + data);
        }
    }
}
