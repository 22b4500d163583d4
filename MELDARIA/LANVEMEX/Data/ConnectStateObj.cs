/*
 * Holds a connection state for data binding and derives two values from it: whether the item is
 * enabled, and which tooltip text to show. ConnectStateObj keeps the state in one field. Setting
 * it raises PropertyChanged for the state and for both derived properties, so bound views refresh
 * them together. Three subclasses add an identifier: a unit, a console, or a unit plus a
 * connection target. A separate event-data class carries a unit ID together with its new state.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using MELDARIA.LANVEMEX.Data.Properties;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public abstract class ConnectStateObj : INotifyPropertyChanged
    {
        /// <summary>
        /// Every instance starts as Offline. The setter runs here, but no handler can be attached
        /// yet, so no notification is raised.
        /// </summary>
        public ConnectStateObj()
        {
            try
            {
                ConnectState = ConnectState.Offline;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// Backing field for the state. IsEnabled reads it directly, while ToolTipText reads it
        /// through the ConnectState property.
        /// </summary>
        private ConnectState m_cs;
        public ConnectState ConnectState
        {
            get { return m_cs; }
            set
            {
                // ToolTipText and IsEnabled are derived from the state, so all three property names are raised
                // whenever the state is set. Notifications fire even when the value has not
                // changed.
                m_cs = value;
                if (hd != null)
                {
                    hd(this, new PropertyChangedEventArgs("ConnectState"));
                    hd(this, new PropertyChangedEventArgs("ToolTipText"));
                    hd(this, new PropertyChangedEventArgs("IsEnabled"));
                }
            }
        }

        public bool IsEnabled
        {
            get 
            {
                // True only for Online. Offline, Error, Other and any other value all give false.
                if (m_cs != ConnectState.Online)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public string ToolTipText
        {
            get
            {
                // Starts as null, so Offline and any value without a case return null rather than
                // a resource string.
                string sToolTipText = null;

                switch (this.ConnectState)
                {
                    case ConnectState.Offline:
                        break;
                    case ConnectState.Online:
                        sToolTipText = Resources.CONNECTSTATUS_Online;
                        break;
                    case ConnectState.Error:
                        sToolTipText = Resources.CONNECTSTATUS_Error;
                        break;
                    case ConnectState.Other:
                        sToolTipText = Resources.CONNECTSTATUS_Other;
                        break;
                }

                return sToolTipText;
            }
        }

        /// <summary>
        /// Handler list behind PropertyChanged. The accessors below change it, and the ConnectState
        /// setter invokes it.
        /// </summary>
        private PropertyChangedEventHandler hd;
        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            // Synchronized makes add and remove lock on this instance, so two threads subscribing
            // at once do not interleave their updates to hd.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { hd += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { hd -= value; }
        }
    }

    /// <summary>
    /// D-TUの接続状態を表す。
    /// </summary>
    public class UnitConnectStateObj : ConnectStateObj
    {
        public UnitConnectStateObj(UnitIDType nUnitID)
        {
            try
            {
                UnitID = nUnitID;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        public UnitIDType UnitID { get; private set; }
    }

    /// <summary>
    /// コンソールの接続状態を表す。
    /// </summary>
    public class ConsoleConnectStateObj : ConnectStateObj
    {
        public ConsoleConnectStateObj(ConsoleIDType nConsoleID)
        {
            try
            {
                ConsoleID = nConsoleID;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        public ConsoleIDType ConsoleID { get; private set; }
    }

    /// <summary>
    /// ユニット間の接続状態を表す。
    /// </summary>
    public class BetweenConnectStateObj : ConnectStateObj
    {
        /// <summary>
        /// The base constructor has already set Offline, and the given state then replaces it.
        /// Neither assignment notifies anyone, since no handler can be attached yet.
        /// </summary>
        public BetweenConnectStateObj(UnitIDType nUnitID, UnitConnectionTarget nConnectionTarget, ConnectState nConnectState)
        {
            try
            {
                UnitID = nUnitID;
                ConnectionTarget = nConnectionTarget;
                ConnectState = nConnectState;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        public UnitIDType UnitID { get; private set; }
        public UnitConnectionTarget ConnectionTarget { get; private set; }
    }

    /// <summary>
    /// D-TUの接続状態変更通知を扱うイベントデータクラスを表す。
    /// </summary>
    public class NotifyUnitConnectStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Plain carrier: both values are set only here and are read-only from outside.
        /// </summary>
        public NotifyUnitConnectStatusEventArgs(UnitIDType nUnitID, ConnectState nConnectState)
        {
            UnitID = nUnitID;
            ConnectState = nConnectState;
        }

        public UnitIDType UnitID { get; private set; }
        public ConnectState ConnectState { get; private set; }
    }
}
