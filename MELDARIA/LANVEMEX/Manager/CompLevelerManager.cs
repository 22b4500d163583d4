/*
 * Manages one compressor/leveler channel's window and box button. It holds a shared object
 * collection and looks up the object for its own channel area and channel each time the object is
 * needed. When a box button loads, ViewLoaded binds that object to the loaded control. Detach
 * detaches the collection and drops it, so it should be the last call made on the manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.DynamicsCtrl;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.FlowView;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// CompLevelerManager
    /// </summary>
    public class CompLevelerManager : WindowManagerBase, IWindowManager, IBoxButtonWindowManager
    {
        // Reference
        private CompLevelerObjCollection m_lstCompLevelerObj;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nChArea">Channel Area</param>
        /// <param name="nChannel">Channel</param>
        /// <param name="lstCompLevelerObj">referenced CompLevelerObjCollection</param>
        public CompLevelerManager(CHAREA nChArea, int nChannel, CompLevelerObjCollection lstCompLevelerObj)
        {
            try
            {
                ChArea = nChArea;
                Channel = nChannel;
                m_lstCompLevelerObj = lstCompLevelerObj;
            }
            catch(Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// Channel Area
        /// </summary>
        public CHAREA ChArea
        {
            get;
            private set;
        }

        /// <summary>
        /// Channel
        /// </summary>
        public int Channel
        {
            get;
            private set;
        }

        /// <summary>
        /// Queried from the collection on every read, with no caching. Callers therefore always get
        /// the object the collection currently holds for this ChArea/Channel pair.
        /// </summary>
        public CompLevelerObj CompLevelerObject
        {
            get
            {
                return m_lstCompLevelerObj.QueryCompLevelerObj(
                    ChArea, Channel);
            }
        }

        /// <summary>
        /// Only Input-area channels are labelled "Comp/Leveler"; every other area is labelled
        /// "Compressor". For example, channel 3 in the Input area gives "Comp/Leveler (&lt;area
        /// type string&gt; 3)".
        /// </summary>
        public string BoxName
        {
            get
            {
                if (CompLevelerObject.ChArea == CHAREA.Input)
                {
                    return string.Format("Comp/Leveler ({0} {1})",
                        DataConst.GetChannelTypeString(CompLevelerObject.ChArea),
                        CompLevelerObject.Channel);
                }
                else
                {
                    return string.Format("Compressor ({0} {1})",
                        DataConst.GetChannelTypeString(CompLevelerObject.ChArea),
                        CompLevelerObject.Channel);
                }
            }
        }

        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // OriginalSource is the control that raised Loaded, and only a FrameworkElement is
                // bound. Exceptions are logged and swallowed so that a failed bind does not escape
                // the WPF event handler.
                FrameworkElement target = e.OriginalSource as FrameworkElement;

                if (target != null)
                {
                    BindCompLevelerObject.Bind(CompLevelerObject, target); 
                }
            }
            catch(Exception error)
            {
                LoggingHelper.ErrorLog(error);
            }
        }

        /// <summary>
        /// Safe to call twice, because the second call finds the reference already null.
        /// </summary>
        public void Detach()
        {
            if (m_lstCompLevelerObj != null)
            {
                m_lstCompLevelerObj.Detach();
                m_lstCompLevelerObj = null;
            }
        }

        /// <summary>
        /// Unlike CreateBoxButton, this method hooks no Loaded/Unloaded handlers, so this manager's
        /// ViewLoaded never binds the returned view.
        /// </summary>
        public UserControl CreateView()
        {
            return new CompLevelerView();
        }

        public UserControl CreateBoxButton(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
        {
            // The box type is read from the current object, so the collection must already hold an
            // entry for this channel.
            UserControl uc = new CompLevelerBox(nUnitID,
                 CompLevelerObject.BoxType, cai, nOrder);

            uc.Loaded += new RoutedEventHandler(ViewLoaded);
            uc.Unloaded += new RoutedEventHandler(ViewUnloaded);

            return uc;
        }
    }
}
