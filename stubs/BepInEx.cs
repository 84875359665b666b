// Stand-in for the BepInEx plugin loader: plugin attributes, the plugin's config file and log
// sources, with only what AutoHost calls. Not the loader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }

        /// <summary>
        /// Name and Version are dropped in this stub, unlike BepInEx, which keeps both on the
        /// attribute.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        /// <summary>
        /// ProcessName is ignored here, while BepInEx keeps it and loads the plugin only in a
        /// process of that name.
        /// </summary>
        public BepInProcess(string ProcessName)
        {
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        /// <summary>
        /// BepInEx/config/&lt;GUID&gt;.cfg under the current directory.
        /// </summary>
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            string guid = GetType().GetCustomAttribute<BepInPlugin>().GUID;
            Config = new ConfigFile(Path.Combine("BepInEx", "config", guid + ".cfg"));
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<string, string> fromFile = new Dictionary<string, string>();
        private readonly List<(string Section, string Text)> written = new List<(string, string)>();

        /// <summary>
        /// Reads `Key = value` lines under their [section]; '#' lines are comments.
        /// </summary>
        public ConfigFile(string path)
        {
            this.path = path;
            if (!File.Exists(path))
                return;
            string section = "";
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                int eq = line.IndexOf('=');
                if (line.StartsWith("["))
                    section = line.Trim('[', ']');
                else if (eq > 0 && !line.StartsWith("#"))
                    fromFile[section + "\n" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        /// <summary>
        /// The value is the file's where it has the key, else the default; the file is then written
        /// back with every entry bound so far, its description as a comment above it.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            var entry = new ConfigEntry<T> { Description = description };
            entry.Value = fromFile.TryGetValue(section + "\n" + key, out string raw)
                ? (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
            // Only the description is written as a comment here, while BepInEx also writes the
            // setting's type, default value and acceptable values above each key.
            written.Add((section, "# " + description.Description + "\n" + key + " = " + Convert.ToString(entry.Value, CultureInfo.InvariantCulture) + "\n"));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, string.Join("\n", written.GroupBy(w => w.Section)
                .Select(g => "[" + g.Key + "]\n\n" + string.Join("\n", g.Select(w => w.Text)))));
            return entry;
        }
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T min, max;

        public AcceptableValueRange(T minValue, T maxValue)
        {
            min = minValue;
            max = maxValue;
        }

        public override object Clamp(object value)
        {
            T v = (T)value;
            return v.CompareTo(min) < 0 ? min : v.CompareTo(max) > 0 ? max : v;
        }
    }

    public class ConfigEntry<T>
    {
        private T value;

        public ConfigDescription Description { get; internal set; }

        /// <summary>
        /// Held inside the description's acceptable values.
        /// </summary>
        public T Value
        {
            get => value;
            // Setting Value here only clamps, while BepInEx also raises SettingChanged and, by
            // default, saves the file.
            set => this.value = Description.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);
        }
    }
}

namespace BepInEx.Logging
{
    public static class Logger
    {
        public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource(sourceName);
    }

    /// <summary>
    /// Prints each line to the console with its source name.
    /// </summary>
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogInfo(object data) => Console.WriteLine("[Info   :" + sourceName + "] " + data);
    }
}
