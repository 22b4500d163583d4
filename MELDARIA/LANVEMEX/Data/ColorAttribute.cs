/*
 * Maps UI states to WPF brushes for display: channel areas, stereo links, gate open or closed,
 * channel group indices, box button parts, automix groups, bundle types and unit or console IDs. A
 * static constructor fills one lookup table per kind once, mostly from resources found on the
 * application's main window. Each GetAttribute overload except the int one is a plain dictionary
 * read of its table, chosen by argument type. Because the tables are filled on first use of the
 * class, the main window and its resources must exist before any overload is called.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MELDARIA.LANVEMEX.Data
{
    public class ColorAttribute
    {
        #region     Brush 테이블 초기화

        /// <summary>
        /// Only the seven areas set in the static constructor have entries, so GetAttribute for any
        /// other CHAREA value throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        private static Dictionary<CHAREA        , Brush> m_tblAreaBrush        = new Dictionary<CHAREA, Brush>();                                                     // CHAREA에 따른 Brush
        private static Dictionary<StereoLink    , Brush> m_tblStereoBrush      = new Dictionary<StereoLink, Brush>();                                                // StereoLink에 따른 Brush
        private static Dictionary<Boolean       , Brush> m_tblGateOnOffBrush   = new Dictionary<Boolean, Brush>();                                                   // IN/OUT 게이트 표시용
        /// <summary>
        /// Keys run from 0 to m_colGroup.Length - 1, which is 0 to 8 with the nine colors below;
        /// GetAttribute(int) folds larger values back into 1..8.
        /// </summary>
        private static Dictionary<int           , Brush> m_tblChannelBrush     = new Dictionary<int, Brush>();                                                       // int 값에 대한 채널 컬러
        private static Dictionary<BoxButtonParts, Brush> m_tblBoxButtonBrush   = new Dictionary<BoxButtonParts, Brush>();                                            // BoxButtonParts에 따른 Brush
        private static Dictionary<AUTOMIXGROUP  , Brush> m_tblAutomixGroupBrush = new Dictionary<AUTOMIXGROUP,Brush>();                                              // Automix Group 컬러
        private static Dictionary<BundleType    , Brush> m_tblBundleTypeBrush  = new Dictionary<BundleType, Brush>();
        /// <summary>
        /// Shared by the UnitIDType and ConsoleIDType overloads, which cast the enum to int. Key 0
        /// is transparent and keys 1 to 4 come from the ID_1..ID_4 resources, so IDs outside 0..4
        /// have no entry and the lookup throws.
        /// </summary>
        private static Dictionary<int           , Brush> m_tblIDBrush          = new Dictionary<int, Brush>();

        /// <summary>
        /// Order matters: position i becomes channel brush key i, so inserting a color shifts every
        /// later key and changes the wrap-around in GetAttribute(int).
        /// </summary>
        protected static Color[] m_colGroup =
        {
            Color.FromRgb(0, 0, 0),          //Mono
            Color.FromRgb(60, 179, 113),     //Stereo
            Color.FromRgb(0, 90, 180),       //+24dB
            Color.FromRgb(255, 215, 0),      //+48dB
            Color.FromRgb(96, 144, 239),     //BGM 색 - 기존 24dB 색상
            Color.FromRgb(154, 205, 50),     // 기존 48dB 색
            Color.FromRgb(255, 165, 0),      //연주음 BGE 색
            Color.FromRgb(32, 128, 128),     // 연주음(OPT) 색
            Color.FromRgb(255, 127, 80)      // 연주음 BGM 색
        };

        #endregion

        /// <summary>
        /// Runs once, on first access to any member of the class. FindResource throws when a key is
        /// missing, and a resource that is not a Brush becomes null through the as cast. An
        /// exception here surfaces as TypeInitializationException and leaves the class unusable for
        /// the rest of the process.
        /// </summary>
        static ColorAttribute()
        {
            // MainWindow must already be set, or the first FindResource call fails on a null
            // reference.
            var mainWindow = System.Windows.Application.Current.MainWindow;

            m_tblAreaBrush[CHAREA.Input]            = mainWindow.FindResource("DeepBlue_5") as Brush;
            m_tblAreaBrush[CHAREA.Output]           = mainWindow.FindResource("DeepBlue_2") as Brush;
            m_tblAreaBrush[CHAREA.COBRAInput]       = mainWindow.FindResource("Select_4") as Brush;
            m_tblAreaBrush[CHAREA.COBRAOutput]      = mainWindow.FindResource("Select_5") as Brush;
            m_tblAreaBrush[CHAREA.AudioBus]         = mainWindow.FindResource("DeepBlue_4") as Brush;
            m_tblAreaBrush[CHAREA.ExtInBus]         = mainWindow.FindResource("Emptines_4") as Brush;
            m_tblAreaBrush[CHAREA.CobraBus]         = mainWindow.FindResource("Select_2") as Brush;

            // STEREO reuses the Select_2 resource that CobraBus uses, and MONO reuses DeepBlue_2
            // from Output, so editing either resource recolors both uses.
            m_tblStereoBrush[StereoLink.STEREO]     = mainWindow.FindResource("Select_2") as Brush;
            m_tblStereoBrush[StereoLink.MONO]       = mainWindow.FindResource("DeepBlue_2") as Brush;

            m_tblGateOnOffBrush[true]               = mainWindow.FindResource("Brush_GateOpen") as Brush;
            m_tblGateOnOffBrush[false]              = mainWindow.FindResource("Brush_GateClose") as Brush;

            m_tblBoxButtonBrush[BoxButtonParts.NormalBackground]        = mainWindow.FindResource("Free_Black") as Brush;
            m_tblBoxButtonBrush[BoxButtonParts.ActiveBackground]        = mainWindow.FindResource("D2000_CrimsonRed") as Brush;
            m_tblBoxButtonBrush[BoxButtonParts.NormalBorder]            = mainWindow.FindResource("CheckBoxStroke") as Brush;
            m_tblBoxButtonBrush[BoxButtonParts.ActiveBorder]            = Brushes.White;
            m_tblBoxButtonBrush[BoxButtonParts.ActiveMeterBackground]   = mainWindow.FindResource("D2000_NavyBlue") as Brush;

            // Each group color gets its own SolidColorBrush, keyed by its index in m_colGroup.
            for (int i = 0; i < m_colGroup.Length; ++i)
            {
                m_tblChannelBrush[i] = new SolidColorBrush(m_colGroup[i]);
            }

            m_tblAutomixGroupBrush[AUTOMIXGROUP.A]          = mainWindow.FindResource("AutomixGroup_A") as Brush;
            m_tblAutomixGroupBrush[AUTOMIXGROUP.B]          = mainWindow.FindResource("AutomixGroup_B") as Brush;
            m_tblAutomixGroupBrush[AUTOMIXGROUP.C]          = mainWindow.FindResource("AutomixGroup_C") as Brush;
            m_tblAutomixGroupBrush[AUTOMIXGROUP.D]          = mainWindow.FindResource("AutomixGroup_D") as Brush;
                                                
            // These are fixed brushes, not window resources, so changing theme resources does not
            // affect bundle colors.
            m_tblBundleTypeBrush[BundleType.Each]           = Brushes.Transparent;
            m_tblBundleTypeBrush[BundleType.Unicast]        = new SolidColorBrush(Color.FromRgb(213, 23, 0));
            m_tblBundleTypeBrush[BundleType.Multicast]      = new SolidColorBrush(Color.FromRgb(5, 7, 162));

            m_tblIDBrush[0] = Brushes.Transparent;
            m_tblIDBrush[1] = mainWindow.FindResource("ID_1") as Brush;
            m_tblIDBrush[2] = mainWindow.FindResource("ID_2") as Brush;
            m_tblIDBrush[3] = mainWindow.FindResource("ID_3") as Brush;
            m_tblIDBrush[4] = mainWindow.FindResource("ID_4") as Brush;
        } 

        public static Brush GetAttribute(CHAREA charea)
        {
            return m_tblAreaBrush[charea];
        }

        public static Brush GetAttribute(StereoLink stereo)
        {
            return m_tblStereoBrush[stereo];
        }

        public static Brush GetAttribute(Boolean bGateOn)
        {
            return m_tblGateOnOffBrush[bGateOn];
        }

        /// <summary>
        /// Exact keys (0 to 8) return directly. Any other value wraps into 1..Count-1, so key 0 is
        /// reached only by an exact 0. With nine entries, channel 9 gives (8 % 8) + 1 = 1, channel
        /// 12 gives (11 % 8) + 1 = 4 and channel 17 gives (16 % 8) + 1 = 1.
        /// </summary>
        public static Brush GetAttribute(int nChannel)
        {
            if (m_tblChannelBrush.ContainsKey(nChannel))
                return m_tblChannelBrush[nChannel];

            nChannel = (nChannel - 1) % (m_tblChannelBrush.Count - 1) + 1; // 예외처리 - 최대 채널 이상일 경우

            return m_tblChannelBrush[nChannel];
        }

        public static Brush GetAttribute(BoxButtonParts nPart)
        {
            return m_tblBoxButtonBrush[nPart];
        }

        public static Brush GetAttribute(AUTOMIXGROUP nGroup)
        {
            return m_tblAutomixGroupBrush[nGroup];
        }

        public static Brush GetAttribute(BundleType nBundleType)
        {
            return m_tblBundleTypeBrush[nBundleType];
        }

        /// <summary>
        /// UnitIDType and ConsoleIDType share one table, so equal numeric values get the same
        /// brush.
        /// </summary>
        public static Brush GetAttribute(UnitIDType nUnitID)
        {
            return m_tblIDBrush[(int)nUnitID];
        }

        public static Brush GetAttribute(ConsoleIDType nConsoleID)
        {
            return m_tblIDBrush[(int)nConsoleID];
        }
    }
}
