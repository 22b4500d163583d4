using System;
using System.Collections.Generic;
using System.Windows;

namespace MELDARIA.WPFHelper
{
    public static class ClipboardHelper
    {
        /// <summary>
        /// The clipboard's text as a table: one entry a line, its cells split at tabs (the form
        /// spreadsheets and grids copy). An empty last line is dropped.
        /// </summary>
        public static List<string[]> ParseClipboardData()
        {
            List<string[]> lstRow = new List<string[]>();
            if (!Clipboard.ContainsText())
            {
                return lstRow;
            }
            string sText = Clipboard.GetText();
            string[] aryLine = sText.Replace("\r\n", "\n").Split('\n');
            int nLines = aryLine.Length;
            if (nLines > 0 && aryLine[nLines - 1].Length == 0)
            {
                nLines--;
            }
            for (int i = 0; i < nLines; i++)
            {
                lstRow.Add(aryLine[i].Split('\t'));
            }
            return lstRow;
        }
    }
}
