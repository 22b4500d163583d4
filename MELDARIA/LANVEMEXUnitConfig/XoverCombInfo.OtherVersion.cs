/*
 * Bindable row for one channel of the combination list. A master row carries the physical count,
 * the offset and the highest level it may take, and it shows only the level buttons up to that
 * ceiling. A plain row built from a channel alone shows none of them and accepts no level above 0.
 * SetCombination is the checked way to change the level, while CombinationNum can also be set
 * directly, and both raise PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace MELDARIA.LANVEMEXUnitConfig
{
    public class XoverCombInfo : INotifyPropertyChanged
    {

        public XoverCombInfo(int nChannel)
        {
            m_nChannel = nChannel;
            m_nPhyNum = 0;
            m_nChOffset = 0;
            m_nMaxCombNum = 0;

            //Initial value
            m_nVisibility = new Visibility[5];
            // All five level buttons, None included, are hidden on plain rows.
            for (int j = 0; j < 5; j++)
            {
                m_nVisibility[j] = Visibility.Hidden;
            }

            m_nCombNum = 0;
            // The ceiling stays 0, so SetCombination accepts only levels of 0 or less on this row.
            this.IsMaster = false;
        }

        public XoverCombInfo(int nChannel, int nPhyNum, int nChOffset, int nMaxCombNum)
        {
            m_nChannel = nChannel;
            m_nPhyNum = nPhyNum;
            m_nChOffset = nChOffset;
            m_nMaxCombNum = nMaxCombNum;

            //Initial value
            m_nVisibility = new Visibility[5];


            //Set CombLevel
            switch (nMaxCombNum)
            {
                case 0:
                    m_nVisibility[0] = Visibility.Visible;
                    m_nVisibility[1] = Visibility.Hidden;
                    m_nVisibility[2] = Visibility.Hidden;
                    m_nVisibility[3] = Visibility.Hidden;
                    m_nVisibility[4] = Visibility.Hidden;
                    break;
                case 1:
                    m_nVisibility[0] = Visibility.Visible;
                    m_nVisibility[1] = Visibility.Visible;
                    m_nVisibility[2] = Visibility.Hidden;
                    m_nVisibility[3] = Visibility.Hidden;
                    m_nVisibility[4] = Visibility.Hidden;
                    break;                    
                case 2:
                    m_nVisibility[0] = Visibility.Visible;
                    m_nVisibility[1] = Visibility.Visible;
                    m_nVisibility[2] = Visibility.Hidden;
                    m_nVisibility[3] = Visibility.Hidden;
                    m_nVisibility[4] = Visibility.Hidden;
                    break;
                case 3:
                    m_nVisibility[0] = Visibility.Visible;
                    m_nVisibility[1] = Visibility.Visible;
                    m_nVisibility[2] = Visibility.Visible;
                    m_nVisibility[3] = Visibility.Hidden;
                    m_nVisibility[4] = Visibility.Hidden;
                    break;
                case 4:
                    m_nVisibility[0] = Visibility.Visible;
                    m_nVisibility[1] = Visibility.Visible;
                    m_nVisibility[2] = Visibility.Visible;
                    m_nVisibility[3] = Visibility.Visible;
                    m_nVisibility[4] = Visibility.Hidden;
                    break;
                default:
                    m_nVisibility[0] = Visibility.Visible;
                    m_nVisibility[1] = Visibility.Visible;
                    m_nVisibility[2] = Visibility.Visible;
                    m_nVisibility[3] = Visibility.Visible;
                    m_nVisibility[4] = Visibility.Visible;
                    break;
            }

            //Set CheckBox
            m_nCombNum = 0;
            this.IsMaster = true;
        }

        public int Channel
        {
            get { return m_nChannel; }
            private set { m_nChannel = value; }
        }
        public int PhyNum
        {
            get { return m_nPhyNum; }
            private set { m_nPhyNum = value; }
        }
        public int ChOffset
        {
            get { return m_nChOffset; }
            private set { m_nChOffset = value; }
        }

        public int MaxCombinationNum
        {
            get { return m_nMaxCombNum; }
            // The constructors write the field directly, so no notification happens while a row is
            // being built.
            private set
            {
                m_nMaxCombNum = value;
                NotifyPropertyChange("MaxCombinationNum");
            }
        }

        /// <summary>
        /// Shares slot 0 with VisibilityCombNone, so setting either one changes both but raises
        /// only its own name.
        /// </summary>
        public Visibility PropertyDisplay
        {
            get { return m_nVisibility[0]; }
            set
            {
                m_nVisibility[0] = value;
                NotifyPropertyChange("PropertyDisplay");
            }
        }
        public Visibility VisibilityCombNone
        {
            get { return m_nVisibility[0]; }
            set
            {
                m_nVisibility[0] = value;
                NotifyPropertyChange("VisibilityCombNone");
            }
        }
        public Visibility VisibilityCombSingle
        {
            get { return m_nVisibility[1]; }
            set
            {
                m_nVisibility[1] = value;
                NotifyPropertyChange("VisibilityCombSingle");
            }
        }
        public Visibility VisibilityCombTwoway
        {
            get { return m_nVisibility[2]; }
            set
            {
                m_nVisibility[2] = value;
                NotifyPropertyChange("VisibilityCombTwoway");
            }
        }
        public Visibility VisibilityCombThreeway
        {
            get { return m_nVisibility[3]; }
            set
            {
                m_nVisibility[3] = value;
                NotifyPropertyChange("VisibilityCombThreeway");
            }
        }
        public Visibility VisibilityCombFourway
        {
            get { return m_nVisibility[4]; }
            set
            {
                m_nVisibility[4] = value;
                NotifyPropertyChange("VisibilityCombFourway");
            }
        }

        /// <summary>
        /// Setting this directly skips the ceiling check, and CalcCombination relies on that to
        /// restore a refused value.
        /// </summary>
        public int CombinationNum
        {
            get { return m_nCombNum; }
            set
            {
                m_nCombNum = value;
                NotifyPropertyChange("CombinationNum");
            }
        }

        /// <summary>
        /// Only an upper bound is checked. Example: with a ceiling of 2, level 3 returns false and
        /// leaves the level unchanged, while level 2 is stored and notified.
        /// </summary>
        public bool SetCombination(int nLevel)
        {
            if (MaxCombinationNum < nLevel)
            {
                return false;
            }

            CombinationNum = nLevel;

            return true;
        }

        /// <summary>
        /// True only for rows made by the four-argument constructor, and only these rows produce
        /// entries in GetResult.
        /// </summary>
        public bool IsMaster { get; private set; }

        #region "プロパティの変更"

        public void NotifyPropertyChange(String name)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion


        #region "public定義"

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region "private定義"

        int m_nChannel;
        int m_nPhyNum;
        int m_nChOffset;
        int m_nMaxCombNum;
        int m_nCombNum;

        /// <summary>
        /// Five slots, indexed by level 0 to 4.
        /// </summary>
        Visibility[] m_nVisibility;

        #endregion

    }
}
