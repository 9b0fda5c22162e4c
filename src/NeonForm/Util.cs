/*
 * Wraps the Windows Forms save and open dialogs for JSON files. Each dialog opens in the folder of
 * the path given and hands the chosen file name to the caller's callback, which builds the JSON to
 * save or reads the loaded JSON.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Neon.NeuroNet;
using SimpleJSON;

namespace NeonForm
{
    public static class Util
    {
        public static void SaveJsonDialog(string folder, Func<string, JSONNode> make)
        {
            using (SaveFileDialog f = new SaveFileDialog())
            {
                f.InitialDirectory = Folder(folder);
                f.Filter = "JSON files (*.json)|*.json";
                f.RestoreDirectory = true;
                // make runs only after OK, so a cancelled save builds nothing.
                if (f.ShowDialog() == DialogResult.OK)
                {
                    JsonIO.SaveJSON(f.FileName, make(f.FileName));
                }
            }
        }

        public static void OpenJsonDialog(string folder, Action<JSONNode, string> read)
        {
            using (OpenFileDialog f = new OpenFileDialog())
            {
                f.InitialDirectory = Folder(folder);
                f.Filter = "JSON files (*.json)|*.json";
                f.RestoreDirectory = true;
                JSONNode json;
                // The && keeps LoadJSON from running on a cancel, and read is skipped when loading
                // fails.
                if (f.ShowDialog() == DialogResult.OK && JsonIO.LoadJSON(f.FileName, out json))
                {
                    read(json, f.FileName);
                }
            }
        }

        // Callers pass their last chosen file once they have one; the dialog opens in its folder.
        static string Folder(string path)
        {
            // A path that is not an existing file is taken as the folder itself.
            return File.Exists(path) ? Path.GetDirectoryName(path) : path;
        }
    }
}
