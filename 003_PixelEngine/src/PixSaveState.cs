using System.Collections.Generic;
using System.Xml.Serialization;

namespace PixelEngine
{
    /// <summary>
    /// Named values kept between runs in one save file. The values live in memory: Load reads the
    /// file, and nothing reaches it until Save.
    /// </summary>
    public class PixSaveState
    {
        private const string SaveFileName = "SaveState.xml";

        private static Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// The file's form: one entry per value.
        /// </summary>
        public List<PixSaveStateEntry> Entries = new List<PixSaveStateEntry>();

        /// <summary>
        /// Without a save file every value is gone, as on the first run.
        /// </summary>
        public static void Load()
        {
            values.Clear();
            if (!PixGame.Instance.SaveFileExists(SaveFileName)) return;

            PixSaveState saved = (PixSaveState)PixGame.Instance.ReadSaveData(SaveFileName, typeof(PixSaveState));
            foreach (PixSaveStateEntry entry in saved.Entries)
            {
                values[entry.Key] = entry.Value;
            }
        }

        public static void Save()
        {
            PixSaveState saved = new PixSaveState();
            foreach (KeyValuePair<string, string> value in values)
            {
                saved.Entries.Add(new PixSaveStateEntry { Key = value.Key, Value = value.Value });
            }
            PixGame.Instance.WriteSaveData(SaveFileName, saved);
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>
        /// Leaves value as it was when the key is missing or holds no number.
        /// </summary>
        public static bool TryGetInt(string key, ref int value)
        {
            string text;
            int number;
            if (values.TryGetValue(key, out text) && int.TryParse(text, out number))
            {
                value = number;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Leaves value as it was when the key is missing.
        /// </summary>
        public static bool TryGetString(string key, ref string value)
        {
            string text;
            if (values.TryGetValue(key, out text))
            {
                value = text;
                return true;
            }
            return false;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void RemoveKey(string key)
        {
            values.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value.ToString();
        }

        public static void SetBool(string key, bool value)
        {
            values[key] = value.ToString();
        }
    }

    public class PixSaveStateEntry
    {
        [XmlAttribute]
        public string Key;
        [XmlAttribute]
        public string Value;
    }
}
