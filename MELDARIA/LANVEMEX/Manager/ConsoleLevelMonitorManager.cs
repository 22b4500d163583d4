/*
 * Builds the level-meter view for one console layer and binds it to the live level data of the
 * units that the console's modules point at. CreateView makes a new panel for the stored layer and
 * hooks its Loaded and Unloaded events. On each Loaded, ViewLoaded collects the level collections
 * of every existing unit and maps each console module to one or two level objects in a 20×2 array.
 * Column 0 holds the module's own channel, and column 1 holds the paired channel when the target
 * channel is used as stereo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.MeterPanel;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// コンソールのモニタへの表示でレベルを表示する窓コンポーネントマネージャ：コンポーネント全体の振る舞いを取り仕切る
    /// </summary>
    public class ConsoleLevelMonitorManager : WindowManagerBase, IWindowManager
    {
        #region properties

        /// <summary>
        /// Selects which console's channel info is read when mapping modules to level objects.
        /// </summary>
        public ConsoleIDType ConsoleID { get; private set; }
        /// <summary>
        /// Passed to the panel, and used with each module number to find the console position to
        /// read.
        /// </summary>
        public FaderLayer Layer { get; private set; }

        public String BoxName
        {
            // Returns the layer's enum name as text.
            get{ return String.Format(Layer.ToString());}
        }
        #endregion

        #region constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nConsoleID">コンソールID(1～4)</param>
        /// <param name="nLayer">レイヤ情報、通常はLayer_A</param>
        public ConsoleLevelMonitorManager(ConsoleIDType nConsoleID, FaderLayer nLayer)
        {
            // Any exception is logged and then rethrown, so a failed construction still reaches
            // the caller.
            try
            {
                ConsoleID = nConsoleID;
                Layer = nLayer;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region protected EventHandling
        /// <summary>
        /// Runs on each Loaded of a view made by CreateView. Only a source that implements
        /// IBindLevelStatusStereoObjects gets bound; other sources are ignored. WPF can raise
        /// Loaded again when a control re-enters the tree, so the array is rebuilt each time from
        /// the current data. Errors are logged and swallowed, so a failed lookup does not break the
        /// load.
        /// </summary>
        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                IBindLevelStatusStereoObjects blso = e.OriginalSource as IBindLevelStatusStereoObjects;
                if (blso != null)
                    blso.BindObjects(CreateLevelStatusObjects());
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region Interface Member
        /// <summary>
        /// ManagerのWindow表示を抑制する場合に使用する
        /// </summary>
        public void Detach()
        {
        }

        /// <summary>
        /// Viewを新規に生成する
        /// </summary>
        /// <returns></returns>
        public UserControl CreateView()
        {
            // Each call builds a fresh panel. Binding is deferred to Loaded, so the level array
            // reflects the data at the time the panel loads.
            UserControl uc = new ConsoleLevelMonitorPanel( Layer );
            uc.Loaded += new RoutedEventHandler(this.ViewLoaded);
            uc.Unloaded += new RoutedEventHandler(this.ViewUnloaded);
            return uc;
        }
        #endregion

        #region private 
        /// <summary>
        /// Gathers the level collection of each existing unit, keyed by unit ID, for
        /// CreateLevelStatusObjects to search.
        /// </summary>
        private Dictionary<UnitIDType, LevelStatusObjCollection> GetLevelStatusObjCollection()
        {
            Dictionary<UnitIDType, LevelStatusObjCollection> dLSOC = 
                new Dictionary<UnitIDType,LevelStatusObjCollection>();
            foreach( UnitIDType uid in DataConst.UnitIDEnumeration() )
            {
                // Units that don't exist, or whose level collection is null, are left out of the
                // dictionary. Positions targeting them are skipped later.
                if (DataStatic.IsExistingUnitID(uid))
                {
                    LevelStatusObjCollection lsoc = DataDynamic.GetDB(uid).GetLevelStatusObj();
                    if (lsoc != null)
                        dLSOC[uid] = lsoc;                //ユニットIDとLevelStatusObjCollectionのコレクション
                }
            }
            return dLSOC;
        }
        //LevelStatusObjCollectionからコンソールで必要なUnitID&Chだけを抽出して
        //[1～20(chNum),L=0/R=1]の配列に返す。
        private LevelStatusObj[,] CreateLevelStatusObjects()
        {
           
            Dictionary<UnitIDType, LevelStatusObjCollection> dLSOC =
                GetLevelStatusObjCollection();
            
            // Row num-1 belongs to module num, so a module number outside 1 to 20 would throw
            // IndexOutOfRangeException. Slots stay null wherever no match is found.
            LevelStatusObj[,] ret = new LevelStatusObj[20, 2];
            
            foreach( int num in DataConst.ConsoleModuleEnumeration() )
            {
                // The console position depends on both the module number and the layer, so the
                // same module reads different channel info on each layer.
                int pos = DataConst.GetConsolePosition(num, (int)Layer);
                ConsoleChInfo cch = DataStatic.GetConsoleChInfo(ConsoleID, pos);
                if (cch != null)
                {
                    // A zero target unit ID also skips the position and leaves both slots of the
                    // row null.
                    if (cch.CCA.TargetUnitID != 0 && dLSOC.ContainsKey(cch.CCA.TargetUnitID))
                    {
                        bool isStereo = false;
                        bool isStereoLeft = false;
                        // Stereo use is asked of the target unit's configuration for the channel's
                        // area and number. An even channel number also sets isStereoLeft.
                        if (DataConfig.GetDB(cch.CCA.TargetUnitID).IsUsingStereo(
                            cch.CCA.ChAreaInfo.ChArea, 
                            cch.CCA.ChAreaInfo.Channel))
                        {
                            isStereo = true;
                            if ((cch.CCA.ChAreaInfo.Channel % 2) == 0)
                                isStereoLeft = true;
                        }
                        
                        // Mono case: column 0 gets the first level object whose area equals
                        // MeterArea and whose channel equals the target channel, and column 1
                        // stays null. For example, channel 5 with meter area M fills column 0 with
                        // the object for area M, channel 5.
                        if (!isStereo)
                        {
                            // Positions whose target unit was left out of dLSOC are skipped above,
                            // so both of their slots stay null.
                            foreach( LevelStatusObj lso in (Collection<LevelStatusObj>)dLSOC[cch.CCA.TargetUnitID])
                            {
                                if( lso.AreaInfo.LevelArea == cch.CCA.MeterArea &&
                                    lso.AreaInfo.Channel == cch.CCA.ChAreaInfo.Channel)
                                {
                                    ret[num-1, 0] = lso;
                                    break;
                                }
                                else
                                    ret[num-1, 0] = null;
                            }
                        }
                        else//ステレオだった場合は対象のメータ設定は同じでレベル設定が左右連番必要。そうでない場合は0とする。
                        {
                            // Odd stereo channel: column 0 gets the channel itself and column 1
                            // gets the next channel, so channel 5 gives 5 and 6.
                            if (!isStereoLeft)
                            {
                                foreach (LevelStatusObj lso in (Collection<LevelStatusObj>)dLSOC[cch.CCA.TargetUnitID])
                                {
                                    if (lso.AreaInfo.LevelArea == cch.CCA.MeterArea &&
                                        lso.AreaInfo.Channel == cch.CCA.ChAreaInfo.Channel)
                                    {
                                        ret[num-1, 0] = lso;
                                        break;
                                    }
                                    else
                                        ret[num-1, 0] = null;
                                }

                                // The partner search uses the same MeterArea; if no object
                                // matches, column 1 stays null.
                                foreach (LevelStatusObj lso in (Collection<LevelStatusObj>)dLSOC[cch.CCA.TargetUnitID])
                                {
                                    if (lso.AreaInfo.LevelArea == cch.CCA.MeterArea &&
                                        lso.AreaInfo.Channel == cch.CCA.ChAreaInfo.Channel+1)
                                    {
                                        ret[num-1, 1] = lso;
                                        break;
                                    }
                                }
                            }   
                            else
                            {
                                // Even stereo channel: column 0 gets the channel itself and column
                                // 1 gets the previous channel, so channel 4 gives 4 and 3.
                                foreach (LevelStatusObj lso in (Collection<LevelStatusObj>)dLSOC[cch.CCA.TargetUnitID])
                                {
                                    if (lso.AreaInfo.LevelArea == cch.CCA.MeterArea &&
                                        lso.AreaInfo.Channel == cch.CCA.ChAreaInfo.Channel)
                                    {
                                        ret[num-1, 0] = lso;
                                        break;
                                    }
                                    else
                                        ret[num-1, 0] = null;
                                }

                                // Same partner search as above, but for the previous channel;
                                // column 1 stays null if nothing matches.
                                foreach (LevelStatusObj lso in (Collection<LevelStatusObj>)dLSOC[cch.CCA.TargetUnitID])
                                {
                                    if (lso.AreaInfo.LevelArea == cch.CCA.MeterArea &&
                                        lso.AreaInfo.Channel == cch.CCA.ChAreaInfo.Channel-1)
                                    {
                                        ret[num-1, 1] = lso;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    
                }
            }
            
            // The filled array is handed to BindObjects in ViewLoaded.
            return ret;
        }
        #endregion
    }
}
