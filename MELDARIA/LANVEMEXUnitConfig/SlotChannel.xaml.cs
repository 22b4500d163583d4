/*
 * A control for one physical slot, with three mutually exclusive check boxes (input, output,
 * control) and a combo box of card names. The static constructor builds four name lists shared by
 * all instances. Checking a box clears the other two and binds the matching list; unchecking binds
 * the blank list. Each of these changes raises the bubbling UsingSlotChecked event so that a
 * parent can react. The constructor checks the box for the given card's type and selects that
 * card's name, and GetCurSel maps the selected name back to a card.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using System.Windows.Data;
using System.Collections.ObjectModel;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// SlotChannel.xaml の相互作用ロジック

    public partial class SlotChannel : UserControl
    {
        /// <summary>
        /// Bubble routing lets an ancestor subscribe once for every slot; the event's source is
        /// this control.
        /// </summary>
        public static readonly RoutedEvent UsingSlotCheckedEvent = EventManager.RegisterRoutedEvent("UsingSlotChecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SlotChannel));
        /// <summary>
        /// The list bound most recently; GetCurSel indexes it with the combo's SelectedIndex, so it
        /// must be the list the combo shows.
        /// </summary>
        private ObservableCollection<string> m_current_collection;

        /// <summary>
        /// Filled once by the static constructor and shared by all instances.
        /// </summary>
        private static readonly ObservableCollection<string> m_tblBlank     = new ObservableCollection<string>();
        private static readonly ObservableCollection<string> m_tblInput     = new ObservableCollection<string>();
        private static readonly ObservableCollection<string> m_tblOutput    = new ObservableCollection<string>();
        private static readonly ObservableCollection<string> m_tblControl    = new ObservableCollection<string>();

        static SlotChannel()
        {
            // The order of the Add calls sets the combo order; the blank list holds a single
            // entry.
            m_tblBlank.Add(CardAttribute.GetAttribute(LANVEMEXCard.Blank).Name);

            m_tblInput.Add(CardAttribute.GetAttribute(LANVEMEXCard.D_2000_AD1).Name);
            m_tblInput.Add(CardAttribute.GetAttribute(LANVEMEXCard.D_921).Name);
            m_tblInput.Add(CardAttribute.GetAttribute(LANVEMEXCard.D_922).Name);
            m_tblInput.Add(CardAttribute.GetAttribute(LANVEMEXCard.D_923AE).Name);
            m_tblInput.Add(CardAttribute.GetAttribute(LANVEMEXCard.D_936R).Name);
            m_tblInput.Add(CardAttribute.GetAttribute(LANVEMEXCard.D_937SP).Name);

            m_tblOutput.Add(CardAttribute.GetAttribute(LANVEMEXCard.D_2000_DA1).Name);
            m_tblOutput.Add(CardAttribute.GetAttribute(LANVEMEXCard.D_971).Name);
            m_tblOutput.Add(CardAttribute.GetAttribute(LANVEMEXCard.D_972AE).Name);
            m_tblOutput.Add(CardAttribute.GetAttribute(LANVEMEXCard.D_961SP).Name);

            m_tblControl.Add(CardAttribute.GetAttribute(LANVEMEXCard.D_981).Name);
            m_tblControl.Add(CardAttribute.GetAttribute(LANVEMEXCard.D_983).Name);
            m_tblControl.Add(CardAttribute.GetAttribute(LANVEMEXCard.D_984VC).Name);
        }

        /// <summary>
        /// 物理スロット番号取得
        /// </summary>
        public PhysicalNo SlotNo
        {
            get;
            private set;
        }

        /// <summary>
        /// 入力チャンネルフィルタ割り当てチェック
        /// </summary>
        public bool IsInputChecked
        {
            // IsChecked is a nullable bool, so null (indeterminate) counts as false.
            get { return ( m_chkInput.IsChecked == true ? true : false ); }
        }

        /// <summary>
        /// 出力チャンネルフィルタ割り当てチェック
        /// </summary>
        public bool IsOutputChecked
        {
            get { return ( m_chkOutput.IsChecked == true ? true : false ); }
        }

        // IN チェック
        private void m_chkInput_Checked(object sender, RoutedEventArgs e)
        {
            // The other two boxes are cleared before binding, so the input list is the last
            // binding applied.
            m_chkOutput.IsChecked   = false;
            m_chkControl.IsChecked   = false;
            BindCollection(m_tblInput);
            RaiseEvent(new RoutedEventArgs(UsingSlotCheckedEvent, this));
        }

        // OUT チェック
        private void m_chkOutput_Checked(object sender, RoutedEventArgs e)
        {
            m_chkInput.IsChecked    = false;
            m_chkControl.IsChecked  = false;
            BindCollection(m_tblOutput);
            RaiseEvent(new RoutedEventArgs(UsingSlotCheckedEvent, this));
        }

        // CONTROL チェック
        private void m_chkControl_Checked(object sender, RoutedEventArgs e)
        {
            m_chkInput.IsChecked    = false;
            m_chkOutput.IsChecked   = false;
            BindCollection(m_tblControl);
            RaiseEvent(new RoutedEventArgs(UsingSlotCheckedEvent, this));
        }

        // チェック解除
        private void m_chkUnchecked(object sender, RoutedEventArgs e)
        {
            // Falls back to the single blank entry.
            BindCollection(m_tblBlank);
            RaiseEvent(new RoutedEventArgs(UsingSlotCheckedEvent, this));
        }

        // 選択肢のバインディング
        private void BindCollection(ObservableCollection<string> collection, LANVEMEXCard cardinfo)
        {
            // Stored before binding so that GetCurSel reads the same list the combo shows.
            m_current_collection = collection;

            Binding binding = new Binding();
            binding.Source  = collection;
            m_cmbSelection.SetBinding(ItemsControl.ItemsSourceProperty, binding);

            // A card not found in this list, such as Blank in the input list, falls back to index
            // 0.
            CardAttribute    attr    = CardAttribute.GetAttribute(cardinfo);
            int               nIndex  = collection.IndexOf(attr.Name);
            if(nIndex < 0)
                nIndex  = 0;

            m_cmbSelection.SelectedIndex    = nIndex;
        }
        private void BindCollection(ObservableCollection<string> collection)
        {
            // Passing Blank always selects index 0: it is the only entry of the blank list and is
            // absent from the others.
            BindCollection(collection, LANVEMEXCard.Blank);
        }

        // 選択しているカードを取得
        public LANVEMEXCard GetCurSel()
        {
            // With no selection, SelectedIndex is -1, which is out of range for the collection
            // indexer and throws.
            string key = m_current_collection[m_cmbSelection.SelectedIndex];
            // QueryKey maps the displayed name back to the card that CardAttribute named it from.
            return CardAttribute.QueryKey(key);
        }

        /// <summary>
        /// A CLR event wrapper so handlers can attach to the routed event with +=.
        /// </summary>
        public event RoutedEventHandler UsingSlotChecked
        {
            add { AddHandler(UsingSlotCheckedEvent, value); }
            remove { RemoveHandler(UsingSlotCheckedEvent, value); }
        }

        public SlotChannel(PhysicalNo nSlotNo, LANVEMEXCard cardinfo)
        {
            try
            {
                InitializeComponent();

                m_chkInput.Content      = Properties.Resources.INPUT;
                m_chkOutput.Content     = Properties.Resources.OUTPUT;
                m_chkControl.Content     = Properties.Resources.CONTROL;
                SlotNo                  = nSlotNo;
                // The title uses the enum's integer value, not its name.
                m_lblTitle.Text         = string.Format("Slot{0}", Convert.ToInt32(nSlotNo));
                // Only slots from Slot7 upward in enum order offer control cards; Hidden keeps the
                // box's layout space, unlike Collapsed.
                if(nSlotNo < PhysicalNo.Slot7)
                    m_chkControl.Visibility  = System.Windows.Visibility.Hidden;
                CardAttribute    ca = CardAttribute.GetAttribute(cardinfo);

                // Volume cards share the control list with Control cards; any other type leaves
                // all boxes clear with the blank list bound.
                switch(ca.Type)
                {
                case CardType.AudioIn:
                    // Any Checked handler run by this assignment binds with Blank first; the call
                    // below then rebinds with cardinfo so that its name is selected.
                    m_chkInput.IsChecked    = true;
                    BindCollection(m_tblInput, cardinfo);
                    break;
                case CardType.AudioOut:
                    m_chkOutput.IsChecked   = true;
                    BindCollection(m_tblOutput, cardinfo);
                    break;
                case CardType.Control:
                case CardType.Volume:
                    m_chkControl.IsChecked   = true;
                    BindCollection(m_tblControl, cardinfo);
                    break;
                default:
                    BindCollection(m_tblBlank);
                    break;
                }
            }
            catch( Exception ex )
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
    }
}
