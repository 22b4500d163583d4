using System;
using System.IO;
using System.Text;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// The error log: each entry is appended with its time to Error.log in the LOG folder of the
    /// program's folder under ProgramData. The log is written from catch blocks, so writing it
    /// never throws.
    /// </summary>
    public static class LoggingHelper
    {
        private const string LOG_FOLDER = "LOG";
        private const string LOG_FILE = "Error.log";
        private static readonly object m_objLock = new object();

        /// <summary>Writes the exception with its stack trace.</summary>
        public static void ErrorLog(Exception ex)
        {
            ErrorLog(ex == null ? string.Empty : ex.ToString());
        }

        /// <summary>Writes a message.</summary>
        public static void ErrorLog(string sMessage)
        {
            string sLine = string.Format("{0:yyyy/MM/dd HH:mm:ss.fff} {1}", DateTime.Now, sMessage);
            System.Diagnostics.Debug.WriteLine(sLine);
            try
            {
                lock (m_objLock)
                {
                    CreateSubFolderAtProgramData(LOG_FOLDER);
                    File.AppendAllText(GetLoggingDirPath() + LOG_FILE, sLine + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
                // Nowhere to report a failing log.
            }
        }

        /// <summary>The LOG folder, ending with a directory separator.</summary>
        public static string GetLoggingDirPath()
        {
            return Path.Combine(GetProgramDataPath(), LOG_FOLDER) + Path.DirectorySeparatorChar;
        }

        /// <summary>Makes sure the named subfolder of the program's ProgramData folder exists.</summary>
        public static void CreateSubFolderAtProgramData(string sSubFolder)
        {
            Directory.CreateDirectory(Path.Combine(GetProgramDataPath(), sSubFolder));
        }

        /// <summary>Copies the log files into the given folder.</summary>
        public static void SaveLog(string sFolder)
        {
            lock (m_objLock)
            {
                string sLogDir = GetLoggingDirPath();
                if (!Directory.Exists(sLogDir))
                {
                    return;
                }
                foreach (string sFile in Directory.GetFiles(sLogDir, "*.log"))
                {
                    File.Copy(sFile, Path.Combine(sFolder, Path.GetFileName(sFile)), true);
                }
            }
        }

        private static string GetProgramDataPath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath()));
        }
    }
}
