/*
 * Acts as the toolbar panel of a response graph, binding itself to shared graph settings and
 * handling the toolbar's buttons. Bind calls store the shared objects, which the buttons later
 * hand to dialogs: scale limits, calibration, and line-info entries for the colour window. Binding
 * updates to the active channel toggle the import button. Updates to the graph type refresh the
 * type button's text. Import builds a file filter from settings, lets the user pick a file, stores
 * the choice back into settings and passes the file to the active channel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

using MenuButton = MELDARIA.LegacyControls.MenuButton;
using Label = MELDARIA.LegacyControls.Label;
using Button = System.Windows.Controls.Button;

using Microsoft.Win32;

using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;
using System.IO;

namespace MELDARIA.RespCtrl
{
    /// <summary>
    /// Interaction logic for ResponsePanel.xaml
    /// </summary>
    public partial class ResponsePanel : UserControl, IGraphMinMax, IActiveEQChnlObject, IGraphCalibration, IGraphLineInfo
    {
        /// <summary>
        /// Collects every GraphLineInfo bound to this panel, duplicates included. The list is
        /// handed to the colour window when that window is created.
        /// </summary>
        List<GraphLineInfo> m_gliList;

        GraphMinMax m_grpMinMax;
        GraphCalibration m_gc;

        EQChnlObjCollection m_lstEQChnlData;

        /// <summary>
        /// Holds the single open line-info window, or null when none is open. m_wnd_Closed clears
        /// it so the next colour click creates a new window.
        /// </summary>
        LineInfoWindow m_wnd;

        public ResponsePanel()
        {
            try
            {
                InitializeComponent();

                SetTypeText();

                this.TargetUpdated += new EventHandler<DataTransferEventArgs>(ResponsePanel_TargetUpdated);

                m_gliList = new List<GraphLineInfo>();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Stores the channel collection that the colour window later displays. It must be called
        /// before the colour button is used.
        /// </summary>
        public void Attach(EQChnlObjCollection lstEQChnlData)
        {
            m_lstEQChnlData = lstEQChnlData;
        }
        
        #region IGraphMinMax

        public void BindMinMax(GraphMinMax gmm)
        {
            m_grpMinMax = gmm;

            // Binds through GraphTypeMode, so the graph type shown here follows the shared min/max
            // object.
            gmm.Bind(this, GraphMinMaxMode.GraphTypeMode);
        } 

        #endregion

        #region IActiveEQChnlObject

        public void BindActiveEQChnlObject(ActiveEQChnlObject eqChnlObject)
        {
            eqChnlObject.Bind(this);
        }

        public EQChnlObj ActiveEQChnl
        {
            // Backed by a dependency property owned by ActiveEQChnlObject, so the active channel
            // arrives through binding rather than through a field.
            get { return GetValue(ActiveEQChnlObject.ActiveEQChnlProperty) as EQChnlObj; }
            set { SetValue(ActiveEQChnlObject.ActiveEQChnlProperty, value); }
        } 

        #endregion

        #region IGraahCalibration

        public void BindGraphCalibration(GraphCalibration gc)
        {
            m_gc = gc;
            gc.Bind(this);
        } 

        #endregion

        #region IGraphLineInfo

        public void BindGraphLineInfo(GraphLineInfo gli)
        {
            m_gliList.Add(gli);
        } 

        #endregion

        /// <summary>
        /// Only two bound properties matter here. A new active channel enables import only when it
        /// exists and reports IsEnableImport. A new graph type only updates the button label.
        /// </summary>
        protected void ResponsePanel_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (e.Property.Name == ActiveEQChnlObject.ActiveEQChnlProperty.Name)
            {
                if (ActiveEQChnl != null && ActiveEQChnl.IsEnableImport())
                {
                    m_btnImport.IsEnabled = true;
                }
                else
                {
                    m_btnImport.IsEnabled = false;
                }
            }
            else if (e.Property.Name == GraphMinMax.GraphTypeProperty.Name)
            {
                SetTypeText();
            }       
        }

        #region GraphMode
        
        private void m_btnType_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A fresh menu is built from the current mode on every click, and picking an entry
                // calls SetGraphType. The menu is detached right after opening so it is rebuilt
                // the next time.
                m_btnType.ContextMenu = new GraphTypeMenu(GraphTypeMode, new Action<GraphTypeMode>(SetGraphType));

                m_btnType.ContextMenu.IsOpen = true;

                m_btnType.ContextMenu = null;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        protected void SetGraphType(GraphTypeMode nGraphType)
        {
            GraphTypeMode = nGraphType;

            SetTypeText();
        }

        /// <summary>
        /// Maps the current graph type to a resource label. A type not listed leaves the button
        /// text empty.
        /// </summary>
        protected void SetTypeText()
        {
            string strText = string.Empty;

            switch (GraphTypeMode)
            {
                case GraphTypeMode.Amplitude:
                    strText = Properties.Resources.IDS_AMPLITUDE_DB;
                    break;
                case GraphTypeMode.Phase:
                    strText = Properties.Resources.IDS_PHASE_DEG;
                    break;
                case GraphTypeMode.GroupDelay:
                    strText = Properties.Resources.IDS_GROUPDELAY_MS;
                    break;
            }

            m_btnType.TextContent = strText;
        }

        public GraphTypeMode GraphTypeMode
        {
            get
            {
                // Reads the graph type from the dependency property declared on GraphMinMax, the
                // same property that BindMinMax ties to the shared min/max object.
                return (GraphTypeMode)GetValue(GraphMinMax.GraphTypeProperty);
            }
            set
            {
                SetValue(GraphMinMax.GraphTypeProperty, value);
            }
        }
        #endregion

        private void m_btnScale_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GraphScaleDlg dlg = new GraphScaleDlg(m_grpMinMax);

                dlg.Owner = Window.GetWindow(this);

                dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EQChnlObj obj = ActiveEQChnl;
                if (obj == null) return;

                OpenFileDialog dlgOpen = new OpenFileDialog();

                // The filter always offers the txt and tds entries. The td1 and csv entries are
                // added only when settings enable them, in that order.
                string sFilter = "Smaart Files (*.txt)|*.txt|";
                const string sFilter2 = "TDS Files (*.tds)|*.tds|";
                const string sFilter3 = "TD1 Files (*.td1)|*.td1|";
                const string sFilter4 = "CSV Files (*.csv)|*.csv|";

                string sDefault = new string('A', 1);

                EQSettings settings = EQSettings.GetInstance();
                string strDir = settings.ImportDirName;

                int nLastSel = settings.LastSelectedImportType;

                bool bTd1Enable = settings.IsEnableTD1;
                bool bCsvEnable = settings.IsEnableCSV;

                sFilter += sFilter2;
                if (bTd1Enable)
                {
                    sFilter += sFilter3;
                }
                if (bCsvEnable)
                {
                    sFilter += sFilter4;
                }
                        
                // Picks the default extension from the stored import type. Case 2 chooses csv when
                // TD1 is off, because the td1 entry is then absent from the filter. Case 3 yields
                // csv only when CSV is enabled.
                switch (nLastSel)
                {
                    case 0:
                        sDefault = "txt";
                        break;
                    case 1:
                        sDefault = "tds";
                        break;
                    case 2:
                        if (bTd1Enable)
                        {
                            sDefault = "td1";
                        }
                        else if (bCsvEnable)
                        {
                            sDefault = "csv";
                        }
                        break;
                    case 3:
                        if (bCsvEnable)
                        {
                            sDefault = "csv";
                        }
                        break;
                }

                sFilter += "|";

                dlgOpen.Filter = sFilter;
                dlgOpen.DefaultExt = sDefault;
                dlgOpen.InitialDirectory = strDir;
                dlgOpen.FilterIndex = nLastSel;
                dlgOpen.Multiselect = false;
                dlgOpen.ReadOnlyChecked = true;
                dlgOpen.ShowReadOnly = true;

                // Settings and the import are touched only when the user confirms and the chosen
                // file still exists. Cancelling leaves the stored type and directory unchanged.
                if (dlgOpen.ShowDialog() == true && File.Exists(dlgOpen.FileName))
                {
                    settings.LastSelectedImportType = dlgOpen.FilterIndex;
                    // Remembers the folder of the picked file, so the next import opens there.
                    settings.ImportDirName = System.IO.Path.GetDirectoryName(dlgOpen.FileName);
                    
                    obj.ImportFile(dlgOpen.FileName);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnAdjust_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GraphCalibrationDlg dlg = new GraphCalibrationDlg(m_gc);

                dlg.Owner = Window.GetWindow(this);

                dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #region Color

        private void m_btnColor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Allows only one line-info window. A second click brings the open window to the
                // front instead of creating another.
                if (m_wnd == null)
                {
                    m_wnd = new LineInfoWindow(m_lstEQChnlData, m_gliList);
                   
                    m_wnd.Closed += new EventHandler(m_wnd_Closed);

                    m_wnd.Owner = Window.GetWindow(this);

                    m_wnd.Show();

                }
                else
                {
                    m_wnd.Activate();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_wnd_Closed(object sender, EventArgs e)
        {
            try
            {
                if (m_wnd != null)
                {
                    m_wnd = null;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        } 
        #endregion
    }
}
