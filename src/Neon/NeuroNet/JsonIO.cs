/*
 * Reads and writes a JSON document as a whole file. LoadJSON returns false with a null node when
 * the file does not exist, and otherwise parses the file's full text.
 */
using System.IO;

using SimpleJSON;

namespace Neon.NeuroNet
{
    public static class JsonIO
    {
        public static bool LoadJSON(string file, out JSONNode json)
        {
            json = null;
            if (!File.Exists(file)) { return false; }
            json = JSONNode.Parse(File.ReadAllText(file));
            return true;
        }

        public static void SaveJSON(string file, JSONNode json)
        {
            File.WriteAllText(file, json.ToString());
        }
    }
}
