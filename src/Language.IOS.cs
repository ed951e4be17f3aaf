/*
 * Loads localized strings from a Language.ini bundle resource made of "[Name]" section headers and
 * "id=text" lines. The static constructor reads the file once and takes the active language from a
 * leading "CurrentLanguage=" line, defaulting to English. StringByID searches the active section,
 * and GetAllLanguage lists every section name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Foundation;
using UIKit;
using Security;

namespace Shared
{
    public static class Language
    {
        public static string CurrentLanguage;
        static Language()
        {
            CurrentLanguage = "English";
            UpdateLanguage();

            // Only the first line is checked for the language setting; anything after the prefix
            // becomes the section name.
            if (0 < currentStringList.Count && currentStringList[0].StartsWith("CurrentLanguage="))
            {
                CurrentLanguage = currentStringList[0].Substring("CurrentLanguage=".Length);
            }
        }

        private static List<string> currentStringList;
        /// <summary>
        /// Returns every line of the bundle resource trimmed; a missing resource gives an empty
        /// list, and a read failure gives the lines read so far.
        /// </summary>
        private static List<string> readStringList(string fileName, Encoding encoding)
        {
            var list = new List<string>();
            StreamReader streamReader = null;
            try
            {
                var path = NSBundle.MainBundle.PathForResource(fileName, null);
                if (path == null)
                    return list;

                streamReader = new StreamReader(path, encoding);
                string line;
                while ((line = streamReader.ReadLine()) != null)
                {
                    list.Add(line.Trim());
                }
                return list;
            }
            catch
            {
                return list;
            }
            finally
            {
                // Errors while closing are swallowed so they cannot replace the returned list.
                try
                {
                    if (null != streamReader)
                        streamReader.Close();
                }
                catch
                {
                }
            }
        }
        public static void UpdateLanguage()
        {
            currentStringList = readStringList("Language.ini", Encoding.UTF8);
        }

        /// <summary>
        /// The search runs from the "[CurrentLanguage]" header to the next one. Each line is "id=text", so
        /// "12=Save" returns "Save" for id 12 and never matches id 1. A miss returns an empty
        /// string.
        /// </summary>
        public static string StringByID(int id)
        {
            bool bFlag = false;
            for (int i = 0; i < currentStringList.Count; i++)
            {
                var line = currentStringList[i];
                if (bFlag)
                {
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }
                    if (line.Contains("=") && line.StartsWith(id.ToString() + "="))
                    {
                        return line.Substring(id.ToString().Length + 1);
                    }
                    continue;
                }

                // A section starts only on an exact match such as "[English]"; lines before it are
                // skipped.
                if (line == "[" + CurrentLanguage + "]")
                {
                    bFlag = true;
                    continue;
                }
            }
            return string.Empty;
        }

        public static string[] GetAllLanguage()
        {
            var list = new List<string>();
            for (int i = 0; i < currentStringList.Count; i++)
            {
                // Each "[Name]" header yields Name, so "[English]" gives "English", in file order
                // and with duplicates kept.
                var str = currentStringList[i].Trim();
                if (str.StartsWith("[") && str.EndsWith("]"))
                {
                    var name = str.Substring(1, str.Length-2);
                    list.Add(name);
                }
            }
            return list.ToArray();
        }
    }
}
