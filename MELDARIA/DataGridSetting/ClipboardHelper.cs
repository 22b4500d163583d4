using System;
using System.Collections.Generic;
using System.Windows;

namespace MELDARIA.DataGridSetting
{
    /// <summary>
    /// クリップボードの表データ(表計算ソフトからのコピー: 行は改行、列はタブ区切り)を読み取る
    /// </summary>
    public static class ClipboardHelper
    {
        /// <summary>
        /// クリップボードのテキストを行ごとの列配列にして返す。テキストが無ければ空のリスト。
        /// </summary>
        public static List<string[]> ParseClipboardData()
        {
            List<string[]> table = new List<string[]>();
            if (!Clipboard.ContainsText())
            {
                return table;
            }

            string[] lines = Clipboard.GetText().Replace("\r\n", "\n").Split('\n');
            int nCount = lines.Length;
            // A copied range ends with a line break, which leaves one empty last line
            if (nCount > 0 && lines[nCount - 1].Length == 0)
            {
                nCount--;
            }
            for (int i = 0; i < nCount; i++)
            {
                table.Add(lines[i].Split('\t'));
            }
            return table;
        }
    }
}
