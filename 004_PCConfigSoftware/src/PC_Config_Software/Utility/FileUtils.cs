using System;
using System.IO;
using System.Collections;

namespace PC_Config_Software.Utility 
{
    public static class FileUtils
    {
        /// <summary>
        /// Reads exactly length bytes as ASCII. At the end of the stream ReadBytes returns fewer
        /// bytes, giving a shorter string. Returns null if the read throws.
        /// </summary>
        public static string ReadString(BinaryReader br, ushort length)
        {
            string result = null;
            try
            {
                var bytes = br.ReadBytes(length);
                // Bytes above 127 decode to '?'.
                result = System.Text.Encoding.ASCII.GetString(bytes);
            }
            catch (Exception)
            {
                return null;
            }
            // Only leading and trailing NUL padding is removed; NULs in the middle remain.
            return result.Trim('\0');
        }



        // http://stackoverflow.com/questions/163162/can-you-call-directory-getfiles-with-multiple-filters
        public static string[] GetFiles(string SourceFolder, string Filter, System.IO.SearchOption searchOption)
        {
            // ArrayList will hold all file names
            System.Collections.ArrayList alFiles = new System.Collections.ArrayList();

            // Create an array of filter string
            string[] MultipleFilters = Filter.Split('|');

            // for each filter find mathing file names
            foreach (string FileFilter in MultipleFilters)
            {
                // add found file names to array list
                alFiles.AddRange(System.IO.Directory.GetFiles(SourceFolder, FileFilter, searchOption));
            }

            // returns string array of relevant file names
            return (string[])alFiles.ToArray(typeof(string));
        }
    }
}
