/*
 * Path helpers: the user profile directory from USERPROFILE (null if unset), and sidecar file
 * names built next to a project file.
 */
using System;
using System.IO;

namespace BraveLix
{
    class FileUtils
    {
        public static string GetUserDir()
        {
            return System.Environment.GetEnvironmentVariable("USERPROFILE");
        }

        /// <summary>
        /// Only the last extension is replaced: ...\job.dwg gives ...\job.options.jff, and a.b.dwg
        /// gives a.b.options.jff.
        /// </summary>
        public static string MakeOptionsFileName(string project_path)
        {
            string name_only = Path.GetFileNameWithoutExtension(project_path);
            string dir_path = Path.GetDirectoryName(project_path);
            return dir_path + "\\" + name_only +".options.jff";
        }


        public static string MakeSettingsFileName(string project_path)
        {
            string name_only = Path.GetFileNameWithoutExtension(project_path);
            string dir_path = Path.GetDirectoryName(project_path);
            return dir_path + "\\" + name_only + ".settings.jff";
        }
    }
}
