/*
 * Window that lists firmware versions read from the local databases. One list view gets a row per
 * existing unit from the processor version table, and the other gets a row per console ID from the
 * console version table. Both lists are built in the constructor. Any exception is logged and
 * rethrown, so construction fails.
 */
using System;
using System.Windows;
using MELDARIA.NetworkConfig;

namespace MELDARIA.LANVEMEXNetwork
{
	using LANVEMEX = MELDARIA.LANVEMEX.Data;

	/// <summary>
	/// FirmVersion.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class FirmVersion : Window
	{
		public FirmVersion()
		{
            try
            {
                InitializeComponent();
                //2008SP 정보
                FirmVersionInfoCollection cItemCollection = new FirmVersionInfoCollection();
                string strTblName = LANVEMEX.DataDynamic.TableName.DBProcessorVersion.ToString();
                System.Collections.Generic.Dictionary<string, object> dicCondition = new System.Collections.Generic.Dictionary<string, object>();
                System.Collections.Generic.Dictionary<string, object> dicParams = new System.Collections.Generic.Dictionary<string, object>();
                // The keys name the columns fetched for a row; the first three returned values
                // become the FirmVersionInfo fields.
                dicParams["FIRMVER"] = 0;
                dicParams["DSPVER"] = 0;
                dicParams["BOOTVER"] = 0;
                foreach (LANVEMEX.UnitIDType eUnitType in LANVEMEX.DataConst.UnitIDEnumeration())
                {
                    // Units that do not exist are skipped; for the rest only the first RID in that
                    // unit's table is read, and a unit with no row or fewer than three values is
                    // left out.
                    if (LANVEMEX.DataStatic.IsExistingUnitID(eUnitType) == true)
                    {
                        dicCondition["ENABLED"] = 1;
                        int[] aryRIDs = LANVEMEX.DataDynamic.GetDB(eUnitType).GetInt32Value(strTblName, "RID", null);
                        if (aryRIDs.Length > 0)
                        {
                            int[] aryResults = LANVEMEX.DataDynamic.GetDB(eUnitType).GetInt32Values(strTblName, dicParams, aryRIDs[0]);
                            if (aryResults.Length >= 3)
                            {
                                cItemCollection.Add(new FirmVersionInfo(eUnitType, aryResults[0], aryResults[1], aryResults[2]));
                            }
                        }
                    }
                }
                this.m_lv2008SPVersion.ItemsSource = cItemCollection;
                //2012C 정보
                dicCondition.Clear();
                // Both dictionaries are cleared so the console query carries none of the
                // processor-version columns.
                dicParams.Clear();
                {
                    FirmVersionInfoCollection cItemCollection_2012C = new FirmVersionInfoCollection();
                    strTblName = LANVEMEX.DataDynamic.TableName.DBConsoleVersion.ToString();
                    dicParams["MAINAPPVER"] = 0;
                    dicParams["SUBAPPVER"] = 0;
                    foreach (LANVEMEX.ConsoleIDType eConsoleType in LANVEMEX.DataConst.ConsoleIDEnumeration())
                    {
                        // The condition limits the RID lookup to enabled rows of this console; all
                        // consoles are read from database 0, only the first matching row is used,
                        // and at least two values are needed.
                        dicCondition["CONSOLEUNITID"] = eConsoleType;
                        dicCondition["ENABLED"] = 1;
                        int[] aryRIDs = LANVEMEX.DataDynamic.GetDB(0).GetInt32Value(strTblName, "RID", dicCondition);
                        if (aryRIDs.Length > 0)
                        {
                            int[] aryResults = LANVEMEX.DataDynamic.GetDB(0).GetInt32Values(strTblName, dicParams, aryRIDs[0]);
                            if (aryResults.Length >= 2)
                            {
                                cItemCollection_2012C.Add(new FirmVersionInfo(eConsoleType, aryResults[0], aryResults[1]));
                            }
                        }
                    }
                    this.m_lv2012CVersion.ItemsSource = cItemCollection_2012C;
                    this.Title = LANVEMEX.Properties.Resources.VER_D2008SP;
                }
            }
            catch(Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
		}

	}
}
