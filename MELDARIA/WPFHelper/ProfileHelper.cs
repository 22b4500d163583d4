/*
 * Reads and writes settings in a per-name INI file by loading all its lines, finding the section
 * header and then the key line inside that section. For writes, it changes that list and writes
 * the whole file back. Each public read and write holds one shared lock around this
 * load-change-save, so threads of this process do not interleave their edits. The numeric
 * accessors turn strings to and from numbers in the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// Settings kept in an INI file ("[section]" lines and "key=value" lines), one file a name:
    /// the callers name it after the program (GetAppPath without folder and extension), and it is
    /// kept as NAME.ini in the NAME folder of the user's application data. Section and key names
    /// match without regard to case; a value missing or unreadable gives the default.
    /// </summary>
    public static class ProfileHelper
    {
        private static readonly object m_objLock = new object();

        /// <summary>Full path of the program file.</summary>
        public static string GetAppPath()
        {
            return typeof(ProfileHelper).Assembly.Location;
        }

        /// <summary>The user's documents folder.</summary>
        public static string GetPersonalDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        /// <summary>
        /// Takes the text after the first '=' of the key line, trimmed: "Port = 5000 " gives "5000"
        /// and "a=b=c" gives "b=c". A missing file, section or key returns sDefault.
        /// </summary>
        public static string GetProfileString(string sFileName, string sSection, string sKey, string sDefault)
        {
            lock (m_objLock)
            {
                List<string> lstLine = ReadLines(sFileName);
                int nLine = FindKey(lstLine, sSection, sKey);
                if (nLine < 0)
                {
                    return sDefault;
                }
                string sLine = lstLine[nLine];
                return sLine.Substring(sLine.IndexOf('=') + 1).Trim();
            }
        }

        public static int GetProfileInt(string sFileName, string sSection, string sKey, int nDefault)
        {
            int nValue;
            // null as the default tells a missing key from a present one. A missing key, "abc",
            // "5.5" or a number beyond int range all give nDefault.
            string sValue = GetProfileString(sFileName, sSection, sKey, null);
            if (sValue == null || !int.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue))
            {
                return nDefault;
            }
            return nValue;
        }

        public static uint GetProfileUInt(string sFileName, string sSection, string sKey, uint nDefault)
        {
            uint nValue;
            string sValue = GetProfileString(sFileName, sSection, sKey, null);
            // A negative value such as "-1" fails to parse as uint and gives nDefault.
            if (sValue == null || !uint.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue))
            {
                return nDefault;
            }
            return nValue;
        }

        public static void WriteProfileInt(string sFileName, string sSection, string sKey, int nValue)
        {
            // Invariant culture, so GetProfileInt reads back exactly what is written here.
            WriteProfileString(sFileName, sSection, sKey, nValue.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Sets the key's value, adding the key and its section when missing.</summary>
        public static void WriteProfileString(string sFileName, string sSection, string sKey, string sValue)
        {
            lock (m_objLock)
            {
                List<string> lstLine = ReadLines(sFileName);
                string sNewLine = sKey + "=" + sValue;
                int nLine = FindKey(lstLine, sSection, sKey);
                if (nLine >= 0)
                {
                    // The whole line is replaced, so "Port = 5000" becomes "Port=6000".
                    lstLine[nLine] = sNewLine;
                }
                else
                {
                    int nSection = FindSection(lstLine, sSection);
                    if (nSection < 0)
                    {
                        // A new section goes at the end of the file.
                        lstLine.Add("[" + sSection + "]");
                        lstLine.Add(sNewLine);
                    }
                    else
                    {
                        // After the section's last key line.
                        int nInsert = nSection + 1;
                        // Blank lines at the end of the section stay after the new key. For "[A]",
                        // "x=1", "", "[B]", the section is at 0, nInsert becomes 2, and the key
                        // lands before the blank line. A section with only blank lines gets the
                        // key right below its header.
                        for (int i = nSection + 1; i < lstLine.Count && !IsSection(lstLine[i]); i++)
                        {
                            if (lstLine[i].Trim().Length > 0)
                            {
                                nInsert = i + 1;
                            }
                        }
                        lstLine.Insert(nInsert, sNewLine);
                    }
                }
                string sPath = GetFilePath(sFileName);
                // Creates the NAME folder before the first write; has no effect when the folder
                // exists.
                Directory.CreateDirectory(Path.GetDirectoryName(sPath));
                File.WriteAllLines(sPath, lstLine.ToArray(), Encoding.UTF8);
            }
        }

        private static string GetFilePath(string sFileName)
        {
            // ApplicationData\NAME\NAME.ini, with the name used both as folder and file name.
            return Path.Combine(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), sFileName),
                sFileName + ".ini");
        }

        private static List<string> ReadLines(string sFileName)
        {
            string sPath = GetFilePath(sFileName);
            // A missing file reads as no lines, so reads fall back to their defaults and the first
            // write creates the file.
            if (!File.Exists(sPath))
            {
                return new List<string>();
            }
            return new List<string>(File.ReadAllLines(sPath, Encoding.UTF8));
        }

        private static bool IsSection(string sLine)
        {
            string s = sLine.Trim();
            return s.StartsWith("[") && s.EndsWith("]");
        }

        private static int FindSection(List<string> lstLine, string sSection)
        {
            for (int i = 0; i < lstLine.Count; i++)
            {
                string s = lstLine[i].Trim();
                // Brackets are stripped and the inside trimmed, so "[ Net ]" matches "net". When
                // the same section appears twice, the first is found and the later one is never
                // searched.
                if (IsSection(s) && string.Compare(s.Substring(1, s.Length - 2).Trim(), sSection, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        private static int FindKey(List<string> lstLine, string sSection, string sKey)
        {
            int nSection = FindSection(lstLine, sSection);
            if (nSection < 0)
            {
                return -1;
            }
            // Stops at the next section header. Lines without '=' are skipped, as is a line
            // starting with '=' (nEqual 0); the first matching key wins.
            for (int i = nSection + 1; i < lstLine.Count && !IsSection(lstLine[i]); i++)
            {
                int nEqual = lstLine[i].IndexOf('=');
                if (nEqual > 0 && string.Compare(lstLine[i].Substring(0, nEqual).Trim(), sKey, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
