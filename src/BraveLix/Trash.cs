/*
 * Deferred file deletion. Paths added to the trash are kept in a dictionary, and the full set is
 * rewritten to CADOnTrash.txt in the user directory after each addition. EmptyTrash reads that
 * file, deletes each listed file that still exists, then deletes the list file and clears the
 * dictionary. Both public operations lock the TrashList, and Trash routes all callers to one
 * static instance.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;

namespace BraveLix
{
    class TrashList
    {
        private Dictionary<string, string> Files = null;
        public TrashList()
        {
            Files = new Dictionary<string, string>();
        }

        private string GetTrashFilePath()
        {
            return Path.Combine(FileUtils.GetUserDir(), "CADOnTrash.txt");
        }

        private void CheckTrash()
        {
            StreamReader readfile = null;
            try
            {
                readfile = File.OpenText(GetTrashFilePath());

                while (true)
                {
                    string name = readfile.ReadLine();
                    // ReadLine returns null at end of file, which ends the loop; an empty list
                    // file deletes nothing but is still removed.
                    if (name == null) break;

                    if (File.Exists(name))
                    {
                        File.Delete(name);
                    }
                }

                readfile.Close();

                File.Delete(GetTrashFilePath());
                Files.Clear();
            }
            catch (Exception e)
            {
                // Reached, for example, when the list file does not exist. Files already deleted
                // stay deleted, while the list file and the dictionary are left as they were.
                if (readfile != null)
                    readfile.Close();
                Trace.Message(e.Message);
            }
        }

        private void WriteTrashContentsToFile()
        {
            try
            {
                FileInfo fileinfo = new FileInfo(GetTrashFilePath());
                // CreateText overwrites any existing list, so after a successful write the file
                // holds exactly the current dictionary keys.
                StreamWriter writefile = fileinfo.CreateText();

                foreach (KeyValuePair<string, string> kvp in Files)
                {
                    writefile.WriteLine(kvp.Key);
                }

                writefile.Close();
            }
            catch (Exception) { }
        }

        public void MoveFileToTrash(string file_path)
        {
            lock (this)
            {
                // Dictionary.Add throws ArgumentException for a path already in the trash, so
                // adding the same path twice fails before the file is rewritten.
                Files.Add(file_path, file_path);
                WriteTrashContentsToFile();
            }
        }

        public void EmptyTrash()
        {
            lock (this)
            {
                CheckTrash();
            }
        }
    }



    class Trash
    {
        /// <summary>
        /// Created once for the type and shared by every caller of the static methods.
        /// </summary>
        private static TrashList List = new TrashList();
        public static void MoveFileToTrash(string file_path)
        {
            List.MoveFileToTrash(file_path);
        }

        public static void EmptyTrash()
        {
            List.EmptyTrash();
        }
    }
}
