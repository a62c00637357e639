// Stand-in for Grasshopper's GH_IO serialization (see GH_Component.cs): not Grasshopper itself.
// A chunk keeps one typed value a key, in a plain text file: "Key Type Value" a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        void SetInt32(string key, int value);
        void SetInt64(string key, long value);
        void SetDouble(string key, double value);
        void SetBoolean(string key, bool value);
        void SetString(string key, string value);
    }

    public interface GH_IReader
    {
        int GetInt32(string key);
        long GetInt64(string key);
        double GetDouble(string key);
        bool GetBoolean(string key);
        string GetString(string key);
        bool ItemExists(string key);
    }

    /// <summary>A Get* of a key that was never written throws, as Grasshopper's reader does.</summary>
    public class GH_Chunk : GH_IWriter, GH_IReader
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>();

        public void SetInt32(string key, int value) => items[key] = value;
        public void SetInt64(string key, long value) => items[key] = value;
        public void SetDouble(string key, double value) => items[key] = value;
        public void SetBoolean(string key, bool value) => items[key] = value;
        public void SetString(string key, string value) => items[key] = value;

        public int GetInt32(string key) => (int)items[key];
        public long GetInt64(string key) => (long)items[key];
        public double GetDouble(string key) => (double)items[key];
        public bool GetBoolean(string key) => (bool)items[key];
        public string GetString(string key) => (string)items[key];
        public bool ItemExists(string key) => items.ContainsKey(key);

        public void Save(string path)
            => File.WriteAllLines(path, items.Select(item => item.Key + " " + item.Value.GetType().Name + " "
                + (item.Value is double d ? d.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(item.Value, CultureInfo.InvariantCulture))));

        public static GH_Chunk Load(string path)
        {
            GH_Chunk chunk = new GH_Chunk();
            foreach (string line in File.ReadAllLines(path).Where(line => line.Trim().Length > 0))
            {
                string[] parts = line.Split(new[] { ' ' }, 3);
                chunk.items[parts[0]] = Convert.ChangeType(parts.Length > 2 ? parts[2] : "", Type.GetType("System." + parts[1], true), CultureInfo.InvariantCulture);
            }
            return chunk;
        }
    }
}
