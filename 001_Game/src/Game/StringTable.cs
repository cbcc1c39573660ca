/*
 * Maps keys to text loaded from a line-based source, either a file on disk or a Unity TextAsset
 * resource. Both loaders hand a reader to Parse, which replaces the whole dictionary on each load.
 * GetString reads that dictionary and returns a marked key when nothing is loaded or the key is
 * absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Game
{
    public class StringTable
    {
        public const string MissingKeyPrefix = "null=";

        Dictionary<string, string> strings;

        public string GetString(string key)
        {
            if (strings != null && strings.ContainsKey(key))
            {
                return strings[key];
            }

            // A missing key such as title comes back as "null=title", so gaps show up as text
            // rather than an exception.
            return MissingKeyPrefix + key;
        }


        void Parse(StreamReader r)
        {
            strings = new Dictionary<string, string>();
            string line;
            while ((line = r.ReadLine()) != null)
            {
                // Splits at the first space only, so the value keeps its inner spaces; lines with
                // no space are skipped.
                int n = line.IndexOf(' ');
                if (n < 0)
                {
                    continue;
                }
                string key = line.Substring(0, n);
                string data = line.Substring(n + 1);
                // Requiring at least two characters keeps a lone quote from reaching Substring(1,
                // -1), which would throw.
                if (data != null && data.Length > 1 && data[0] == '"' && data[data.Length - 1] == '"')
                {
                    data = data.Substring(1, data.Length - 2);
                }

                if (strings.ContainsKey(key))
                {
                    Debug.LogError("String Repeated! " + key);
                }
                // A repeated key is logged, and the later line overwrites the earlier one.
                strings[key] = data;
            }
        }

        public bool LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }

            using (var r = File.OpenText(path))
            {
                Parse(r);
            }
            return true;
        }

        public bool LoadFromResources(string path)
        {

            var textAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;

            if (null != textAsset)
            {
                MemoryStream ms = new MemoryStream(textAsset.bytes);
                StreamReader reader = new StreamReader(ms);
                Parse(reader);

                return true;
            }
            return false;
        }
    }
}
