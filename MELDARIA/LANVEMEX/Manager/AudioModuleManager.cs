/*
 * Manages one audio module card, identified by its physical slot and start offset, and builds the
 * WPF controls that show it. The module object, the card type and the box caption are all looked
 * up again from the shared collection and the unit's database on every read, so the manager caches
 * nothing. CreateView picks a view by card type, and CreateBoxButton builds a connector box. Both
 * controls bind to the module object when they load. Detach releases the collection, and after
 * that nothing that reads the module may be used.
 */
using System;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using System.Windows.Controls;
using MELDARIA.FlowView;
using MELDARIA.AudioModuleCtrl;
using System.Windows;
using MELDARIA.AudioModuleCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// The view and box factories both hook the base class's load and unload handlers, so every
    /// control built here is bound in ViewLoaded.
    /// </summary>
    public class AudioModuleManager : WindowManagerBase,
                                IWindowManager,
                                IBoxButtonWindowManager
    {
        #region Constructure/Destructure
        /// <summary>
        /// Shared source for module objects; the constructor stores it, and Detach detaches it and
        /// sets it to null.
        /// </summary>
        private AudioModuleObjCollection m_lstAudioModuleObj = null;

        public AudioModuleManager(PhysicalNo nSlot, int nStartOffset, AudioModuleObjCollection lstAudioModuleObj)
        {
            try
            {
                PhysicalNumber = nSlot;
                StartOffset = nStartOffset;
                m_lstAudioModuleObj = lstAudioModuleObj;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region Property

        public PhysicalNo PhysicalNumber { private set; get; }

        public int StartOffset { private set; get; }

        /// <summary>
        /// Queries the collection by slot and offset on each read, so the result follows the
        /// collection's current contents; it throws once Detach has set the collection to null.
        /// </summary>
        public AudioModuleObj AudioModuleObject
        {
            get
            {
                return m_lstAudioModuleObj.QueryAudioModuleObj(PhysicalNumber, StartOffset);
            }
        }

        /// <summary>
        /// Display property for ListBox
        /// </summary>
        public LANVEMEXCard LANVEMEXCard
        {
            get
            {
                // Chains two lookups, the module's unit ID to that unit's database and then the
                // slot to its card type, so the card type also depends on the module object being
                // present.
                return DataConfig.GetDB(AudioModuleObject.UnitID).GetLANVEMEXCard(PhysicalNumber);
            }
        }

        /// <summary>
        /// BoxName for MultiBoxView
        /// </summary>
        public string BoxName
        {
            get
            {
                // Joins the card attribute's display name with the slot, giving for example "Name
                // (slot)".
                return string.Format("{0} ({1})", CardAttribute.GetAttribute(this.LANVEMEXCard).Name, this.PhysicalNumber.ToString());
            }
        }
        #endregion

        #region Method

        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only FrameworkElement sources get a binding; the binder object isn't kept here,
                // and any failure is logged, not rethrown, so a bad binding leaves the view
                // unbound instead of breaking the load.
                FrameworkElement view = e.OriginalSource as FrameworkElement;
                if (view != null)
                {
                    new BindAudioModuleObject(this.AudioModuleObject, view);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Idempotent: a second call finds the field null and does nothing.
        /// </summary>
        public void Detach()
        {
            if (m_lstAudioModuleObj != null)
            {
                m_lstAudioModuleObj.Detach();
                m_lstAudioModuleObj = null;
            }
        }
        #endregion

        #region IWindowManager 成員

        public UserControl CreateView()
        {
            UserControl view = null;
            // Reads LANVEMEXCard once to choose the view class for this card type.
            switch (this.LANVEMEXCard)
            {
                case LANVEMEXCard.D_2000_AD1:
                    // Mic and line cards share one view; the flag marks the D-2000AD1.
                    view = new MicLineModuleView(true);
                    break;
                case LANVEMEXCard.D_921:
                case LANVEMEXCard.D_922:
                    view = new MicLineModuleView(false);
                    break;
                case LANVEMEXCard.D_923AE:
                    // Both digital card types share one view; true selects the D-937SP, which adds
                    // the line select.
                    view = new DigitalModuleView(false);
                    break;
                case LANVEMEXCard.D_936R:
                    view = new StereoModuleView();
                    break;
                case LANVEMEXCard.D_937SP:
                    view = new DigitalModuleView(true);
                    break;
                // Unknown card types return null before any event is hooked, so callers must
                // handle a null view.
                default:
                    return null;
            }

            view.Loaded += this.ViewLoaded;
            view.Unloaded += this.ViewUnloaded;

            return view;
        }

        #endregion

        #region IBoxButtonWindowManager 成員

        public UserControl CreateBoxButton(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
        {
            // The unit ID comes from the caller rather than from the module object, while the card
            // type still comes from this manager's lookup.
            UserControl view = new ConnectorBox(nUnitID, LANVEMEXCard, cai, nOrder);

            view.Loaded += this.ViewLoaded;
            view.Unloaded += this.ViewUnloaded;

            return view;
        }

        #endregion
    }
}
