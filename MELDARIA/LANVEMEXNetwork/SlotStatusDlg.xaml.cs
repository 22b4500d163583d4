/*
 * Shows a dialog that compares, for each unit, the card value stored per slot in the
 * slot-configuration data with the value in the slot-status table. The static builders walk every
 * unit from DataConst.UnitIDEnumeration and every slot from DataConst.SlotEnumeration, read
 * D2KCARD filtered by ENABLED = 1 and the slot's physical number, and group the matching slots
 * into a SlotStatusInfoCollection keyed by unit. The dialog lists the keys of that dictionary and,
 * when a unit is selected, binds its rows and shows a message if the collection reports a
 * difference. CheckSlotConfig separately tells whether both main and sub EMIF card types are
 * configured.
 */
namespace MELDARIA.LANVEMEXNetwork {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using MELDARIA.WPFHelper;
    using MELDARIA.LANVEMEX.Data;
	using MELDARIA.NetworkConfig;


	public partial class SlotStatusDlg : Window {
        private Dictionary<UnitIDType, SlotStatusInfoCollection> m_dicStatus = new Dictionary<UnitIDType, SlotStatusInfoCollection>();

		/// <summary>
		/// Builds its own data with CreateSlotStatus(false), so every unit with at least one
		/// matched slot is listed, differences or not, and the dialog runs in its informational
		/// mode with the confirmation controls hidden.
		/// </summary>
		public SlotStatusDlg() {
            try
            {
                InitializeComponent();
                m_dicStatus = SlotStatusDlg.CreateSlotStatus(false);

                ObservableCollection<UnitIDInfo> ocUnitInfo = new ObservableCollection<UnitIDInfo>();
                foreach (KeyValuePair<UnitIDType, SlotStatusInfoCollection> kvp in m_dicStatus)
                {
                    ocUnitInfo.Add(new UnitIDInfo(kvp.Key));
                }
                // With no units the ItemsSource stays unset, so the list is empty, no selection
                // happens and the status list is never filled.
                if (ocUnitInfo.Count > 0)
                {
                    m_lvIDs.ItemsSource = ocUnitInfo;
                    // Setting the index raises SelectionChanged, which binds the first unit's
                    // slots into m_lvStatus before the window is shown.
                    m_lvIDs.SelectedIndex = 0;
                }

                m_lblConfirm.Visibility = Visibility.Hidden;
                m_dpYesOrNo.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
		}
		/// <summary>
		/// Uses the caller's dictionary as given; the assignment keeps the same instance rather
		/// than copying it. Only the OK panel is collapsed, leaving the Yes/No confirmation area
		/// for the caller to answer through DialogResult.
		/// </summary>
		public SlotStatusDlg(Dictionary<UnitIDType, SlotStatusInfoCollection> dicStatus) {
            try
            {
                InitializeComponent();
                m_dicStatus = dicStatus;

                ObservableCollection<UnitIDInfo> ocUnitInfo = new ObservableCollection<UnitIDInfo>();
                foreach (KeyValuePair<UnitIDType, SlotStatusInfoCollection> kvp in m_dicStatus)
                {
                    ocUnitInfo.Add(new UnitIDInfo(kvp.Key));
                }
                if (ocUnitInfo.Count > 0)
                {
                    m_lvIDs.ItemsSource = ocUnitInfo;
                    m_lvIDs.SelectedIndex = 0;
                }

                m_spOK.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
		}

        /// <summary>
        /// Fills the title, column headers, texts and button captions from the shared resources; a
        /// failure is logged and swallowed so the window still opens.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try {
                Title =  MELDARIA.LANVEMEX.Data.Properties.Resources.SLOT_INFO;

                m_gvhPCID.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.SLOT_PCID;
                m_gvhSlotNo.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.SLOT_NO;
                m_gvhModuleSetting.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.SLOT_M_SETTING;
                m_gvhModuleStatus.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.SLOT_M_STATUS;

                m_tbModuleSetting.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.SLOT_M_SETTING_TEXT;
                m_tbModuleStatus.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.SLOT_M_STATUS_TEXT;
                m_tbModuleAction.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.SLOT_M_ACTION_TEXT;
                m_lblMessage.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.SLOT_M_DIFFERENT_TEXT;
                m_lblConfirm.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.SLOT_M_CONTINUE_TEXT;

                m_btnYes.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.YES_A;
                m_btnNo.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NO_A;
                m_btnOK.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OK;

            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
		}



        /// <summary>
        /// Binds the status list to the newly selected unit's collection; if the unit is not a key
        /// of m_dicStatus, the list keeps showing its previous rows.
        /// </summary>
        private void m_lvIDs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.AddedItems.Count > 0)
                {
                    UnitIDInfo unitInfo = e.AddedItems[0] as UnitIDInfo;
                    if (unitInfo != null && m_dicStatus.ContainsKey(unitInfo.UnitID))
                    {
                        SlotStatusInfoCollection collection = m_dicStatus[unitInfo.UnitID];
                        m_lvStatus.ItemsSource = collection;

                        // Hidden rather than Collapsed keeps the message's space in the layout, so
                        // the list does not move when the message toggles.
                        if (collection.HasDiffernce == false)
                        {
                            m_lblMessage.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            m_lblMessage.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Setting DialogResult to true closes a window opened with ShowDialog and returns true to
        /// the caller; if the window was not shown modally, WPF throws InvalidOperationException,
        /// which is logged here.
        /// </summary>
        private void m_btnYes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }



        /// <summary>
        /// A slot is added only when both the configuration table and the status table return a
        /// D2KCARD row for it, and only the first value of each is used. With bCheckError true, a
        /// unit is kept only if its collection reports a difference; with false, any unit with at
        /// least one slot is kept.
        /// </summary>
        public static Dictionary<UnitIDType, SlotStatusInfoCollection> CreateSlotStatus(bool bCheckError)
        {
            Dictionary<UnitIDType, SlotStatusInfoCollection> dicStatus = new Dictionary<UnitIDType, SlotStatusInfoCollection>();

            String cTableName1 = DataDynamic.TableName.DBSlotConfig.ToString();
            String cTableName2 = DataDynamic.TableName.DBSlotStatus.ToString();
            Dictionary<String, Object> dctQueryCondition = new Dictionary<string, object>();
            Dictionary<String, Object> dctKeyCondition = new Dictionary<string, object>();
            dctKeyCondition["D2KCARD"] = 0;


            foreach (UnitIDType unit in DataConst.UnitIDEnumeration())
            {
                // The same condition dictionary is reused for every query, so ENABLED is set per
                // unit and PHYSICALNO is overwritten for each slot.
                dctQueryCondition["ENABLED"] = 1;
                SlotStatusInfoCollection collection = new SlotStatusInfoCollection();

                DataConfig.GetDB(unit).GetPhysicalInfo();
                foreach (PhysicalNo physical in DataConst.SlotEnumeration())
                {
                    dctQueryCondition["PHYSICALNO"] = physical;

                    int[] iResult1 = DataDynamic.GetDB(unit).GetInt32Value(cTableName1, "D2KCARD", dctQueryCondition);
                    int[] iResult2 = DataDynamic.GetDB(unit).GetInt32Value(cTableName2, "D2KCARD", dctQueryCondition);
                    // For example, a slot with a configuration row but no status row is skipped,
                    // and a unit whose slots are all skipped is left out of the result.
                    if (iResult1.Length > 0 && iResult2.Length > 0)
                    {
                        collection.Add(new SlotStatusInfo(physical, (LANVEMEXCard)iResult1[0], (LANVEMEXCard)iResult2[0]));
                    }
                }

                if (collection.Count > 0)
                {
                    if (bCheckError)
                    {
                        if (collection.HasDiffernce)
                        {
                            dicStatus[unit] = collection;
                        }
                    }
                    else
                    {
                        dicStatus[unit] = collection;
                    }
                }
            }

            return dicStatus;
        }

        /// <summary>
        /// Same walk as the overload above, but the expected card comes from the dictionary
        /// returned by DataConfig's GetPhysicalInfo instead of the configuration table, and only
        /// units whose collection reports a difference are returned.
        /// </summary>
        public static Dictionary<UnitIDType, SlotStatusInfoCollection> CreateSlotStatus()
        {
            Dictionary<UnitIDType, SlotStatusInfoCollection> dicStatus = new Dictionary<UnitIDType, SlotStatusInfoCollection>();

            String cTableName2 = DataDynamic.TableName.DBSlotStatus.ToString();
            Dictionary<String, Object> dctQueryCondition = new Dictionary<string, object>();
            Dictionary<String, Object> dctKeyCondition = new Dictionary<string, object>();
            dctKeyCondition["D2KCARD"] = 0;


            foreach (UnitIDType unit in DataConst.UnitIDEnumeration())
            {
                dctQueryCondition["ENABLED"] = 1;
                SlotStatusInfoCollection collection = new SlotStatusInfoCollection();

                Dictionary<PhysicalNo, LANVEMEXCard> dicPhysical = DataConfig.GetDB(unit).GetPhysicalInfo();
                foreach (PhysicalNo physical in DataConst.SlotEnumeration())
                {
                    dctQueryCondition["PHYSICALNO"] = physical;

                    int[] iResult2 = DataDynamic.GetDB(unit).GetInt32Value(cTableName2, "D2KCARD", dctQueryCondition);
                    if (iResult2.Length > 0)
                    {
                        // Every slot that has a status row must be a key of dicPhysical; otherwise
                        // the dictionary indexer throws KeyNotFoundException and the whole build
                        // stops.
                        collection.Add(new SlotStatusInfo(physical, dicPhysical[physical], (LANVEMEXCard)iResult2[0]));
                    }
                }

                if (collection.Count > 0 && collection.HasDiffernce)
                {
                    dicStatus[unit] = collection;
                }
            }

            return dicStatus;
        }

        /// <summary>
        /// Scans the configuration table across all units and slots and returns true only if some
        /// slot holds a main card type (EMIF or EMIF_OPM) and some slot holds a sub type (EMIF_2 or
        /// EMIF_OPM_2); the two may sit in different units.
        /// </summary>
        public static bool CheckSlotConfig()
        {
            String cTableName1 = DataDynamic.TableName.DBSlotConfig.ToString();
            Dictionary<String, Object> dctQueryCondition = new Dictionary<string, object>();
            Dictionary<String, Object> dctKeyCondition = new Dictionary<string, object>();
            dctKeyCondition["D2KCARD"] = 0;

            bool bMainExist = false;
            bool bSubExist = false;
            foreach (UnitIDType unit in DataConst.UnitIDEnumeration())
            {
                dctQueryCondition["ENABLED"] = 1;
                SlotStatusInfoCollection collection = new SlotStatusInfoCollection();

                DataConfig.GetDB(unit).GetPhysicalInfo();
                foreach (PhysicalNo physical in DataConst.SlotEnumeration())
                {
                    dctQueryCondition["PHYSICALNO"] = physical;

                    int[] iResult1 = DataDynamic.GetDB(unit).GetInt32Value(cTableName1, "D2KCARD", dctQueryCondition);
                    if (iResult1.Length > 0)
                    {
                        // Only the first value returned for the slot is classified; any other card
                        // type sets neither flag.
                        CardAttribute attrib = CardAttribute.GetAttribute((LANVEMEXCard)iResult1[0]);
                        if (attrib.Type == CardType.EMIF || attrib.Type == CardType.EMIF_OPM)
                        {
                            bMainExist = true;
                        }
                        else if (attrib.Type == CardType.EMIF_2 || attrib.Type == CardType.EMIF_OPM_2)
                        {
                            bSubExist = true;
                        }
                    }
                }
            }

            // For example, a setup with only EMIF cards sets bMainExist alone and so returns
            // false.
            if (!bMainExist || !bSubExist)
            {
                return false;
            }
            return true;
        }

    }
}
