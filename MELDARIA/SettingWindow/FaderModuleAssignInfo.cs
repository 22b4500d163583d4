/*
 * Holds one VCA fader module's assignment for data binding: the constructor copies the area and
 * channel out of a ChannelAreaInfo, and each setter raises change notices for both the raw value
 * and its display text. PositionText and SelectionText are computed on every read, so bound views
 * refresh them only through those notices.
 */
using System;
using System.ComponentModel;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// VCAフェーダーモジュール1本の割当情報(Position は CHAREA の値, Selection はチャンネル番号)
    /// </summary>
    public class FaderModuleAssignInfo : INotifyPropertyChanged
    {
        public FaderModuleAssignInfo(int no, ChannelAreaInfo info)
        {
            No = no;
            // CHAREA is stored as its int value so it binds like Selection; PositionText casts it
            // back to CHAREA.
            Position = (int)info.ChArea;
            Selection = info.Channel;
        }

        public int No { get; private set; }

        public int Position
        {
            get { return m_position; }
            set
            {
                // Both notices are raised even when the new value equals the old one.
                m_position = value;
                OnPropertyChanged("Position");
                OnPropertyChanged("PositionText");
            }
        }

        public int Selection
        {
            get { return m_selection; }
            set
            {
                m_selection = value;
                OnPropertyChanged("Selection");
                OnPropertyChanged("SelectionText");
            }
        }

        /// <summary>
        /// 割当なし(CHAREA.None)は None、それ以外はチャンネルエリア名
        /// </summary>
        public string PositionText
        {
            get
            {
                if (Position == (int)CHAREA.None)
                {
                    return Properties.Resources.None;
                }
                return DataConst.GetChannelTypeString((CHAREA)Position);
            }
        }

        /// <summary>
        /// 割当なしのときは空
        /// </summary>
        public string SelectionText
        {
            // Example: with Position equal to CHAREA.None and Selection 5 this gives an empty
            // string; with any other area it gives "5".
            get { return Position == (int)CHAREA.None ? string.Empty : Selection.ToString(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        private int m_position;
        private int m_selection;
    }
}
