/*
 * Shows an exception in full and maps a numeric product ID to its name, its per-user application
 * data folder and the license file path inside that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Calvirix.Util
{
    static class Prog
    {
        public static void AppException(Exception e)
        {
            MessageBox.Show(e.ToString(), "Error");
        }
    }

    static class CalvirixProduct
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string> { [2] = "HIPAA Editor" };

        /// <summary>
        /// An unknown id throws KeyNotFoundException.
        /// </summary>
        public static string Name(int id) => names[id];

        public static string AppFolder(int id)
        {
            string s = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Calvirix", Name(id));
            // CreateDirectory does nothing when the folder exists, so callers, including
            // LicenseFileFQN, always get a folder that exists.
            Directory.CreateDirectory(s);
            return s;
        }

        public static string LicenseFileFQN(int id) => Path.Combine(AppFolder(id), "license.lic");
    }
}
