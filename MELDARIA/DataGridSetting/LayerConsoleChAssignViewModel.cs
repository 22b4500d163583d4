/*
 * Builds, for one console and fader layer, an observable collection of the channel-assignment view
 * models that belong to it. It does this by filtering a shared list with a predicate object that
 * holds the console ID and layer to match. Disposing this view model disposes each entry in that
 * collection and then empties it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.DataGridSetting
{
    /// <summary>
    /// 诌腔郔 ViewModel
    /// </summary>
    public class LayerConsoleChAssignViewModel : LANVEMEXViewModelBase
    {   
        public LayerConsoleChAssignViewModel(ConsoleIDType nConsoleID, FaderLayer nLayer, List<ConsoleChAssignViewModel> AllConsoleChAssignsViewModels)
        {
            try
            {
                ConsoleLayerFinder finder = new ConsoleLayerFinder();
                finder.nConsoleID = nConsoleID;
                finder.nLayer = nLayer;
                // FindAll keeps only items whose ConsoleID and LayerNo both equal the finder's
                // values. No matches gives an empty collection. An exception here, such as from a
                // null source list, is logged and rethrown.
                this.LayerConsoleChAssigns =new ObservableCollection<ConsoleChAssignViewModel>(AllConsoleChAssignsViewModels.FindAll(finder.IsConformed));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public ObservableCollection<ConsoleChAssignViewModel> LayerConsoleChAssigns
        {
            get;
            private set;
        }
        /// <summary>
        /// 恅掛 LANVEMEXViewModelBase, Dispose 埰勍
        /// </summary>
        protected override void OnDispose()
        {
            foreach (var item in LayerConsoleChAssigns)
            {
                item.Dispose();
            }
            LayerConsoleChAssigns.Clear();
        }
    }

    public class ConsoleLayerFinder
    {
        public ConsoleIDType nConsoleID
        {
            get;
            set;
        }
        public FaderLayer nLayer
        {
            get;
            set;
        }

        /// <summary>
        /// Both fields must match, so an entry from the right console but another layer is
        /// excluded.
        /// </summary>
        public Boolean IsConformed(ConsoleChAssignViewModel ccavm)
        {
            return ccavm.ConsoleID == nConsoleID && ccavm.LayerNo == nLayer;
        }
    }
}
