/*
 * Code-behind for a WPF panel that shows and edits one compressor/leveler data object. BindObject
 * stores that object as ActiveObject and makes it the DataContext of the panel's buttons, so each
 * button's Content follows one of the object's text properties by name. Clicking a button opens a
 * numeric dialog or a selection menu, and the spin buttons step a value by one; each writes the
 * result straight back into ActiveObject. The object's type number decides whether the compressor
 * grid or the leveler grid is shown, together with the DispMode filter. A ProtectionLevel
 * property, bound through BoxProtectionManager, is compared with DataDynamic.UserLogonLevel to
 * enable or disable every editing control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.LegacyControls;
using MELDARIA.WPFHelper;

namespace MELDARIA.DynamicsCtrl
{
    public partial class CompLevelerPanel : IBindCompLevelerObject, ISetActiveExpression
    {
        #region enum DISPMODE
        /// <summary>
        /// Selects which half of the panel may appear. SWITCH shows whichever half matches the
        /// object's TypeNo; the other two modes hide one half for good. SWITCH is the first member,
        /// so it is also the default value of an unset DispMode.
        /// </summary>
        public enum DISPMODE
        {
            /// <summary>
            /// Shows the compressor or the leveler grid according to ActiveObject.TypeNo, and is
            /// the only mode in which BindObject does its binding work.
            /// </summary>
            SWITCH,
            /// <summary>
            /// Keeps the leveler grid collapsed. The compressor grid appears only while TypeNo is
            /// Comp.
            /// </summary>
            ONLYCOMP,
            /// <summary>
            /// Keeps the compressor grid collapsed. The leveler grid appears only while TypeNo is
            /// not Comp.
            /// </summary>
            ONLYLEVELER
        }
        #endregion

        #region Private Member
        /// <summary>
        /// Mirrors the bound object's TypeNoText. Its change callback re-runs ShowOrHideControls,
        /// so switching the type from the menu swaps the visible grid without any other code path.
        /// </summary>
        public static readonly DependencyProperty TypeNoTextProperty =
            DependencyProperty.Register("TypeNoText", typeof(string), typeof(CompLevelerPanel), new FrameworkPropertyMetadata(OnTypeNoTextChanged));
        /// <summary>
        /// Holds the protection level that BindObject binds per channel. Every change runs
        /// OnProtectionLevelChanged, which enables or disables all the editing buttons. The
        /// property is registered privately, so it can only be bound from inside this class.
        /// </summary>
        private static readonly DependencyProperty ProtectionLevelProperty =
            DependencyProperty.Register("ProtectionLevel", typeof(ProtectionLevel), typeof(CompLevelerPanel), new FrameworkPropertyMetadata(OnProtectionLevelChanged));
        #endregion

        #region Public Function
        /// <summary>
        /// Parameterless constructor, as used from XAML. It binds every button's Content to its
        /// text property by path, but sets no DataContext and no ActiveObject. Buttons stay empty
        /// and click handlers do nothing until BindObject is called. DispMode is left as SWITCH, so
        /// a later BindObject call does its full work.
        /// </summary>
        public CompLevelerPanel()
        {
            try
            {
                InitializeComponent();

                // Path-only bindings resolve against each button's DataContext, which BindObject
                // later sets to ActiveObject. Until then they produce no content.
                m_btnTypeNo.SetBinding(ContentControl.ContentProperty, "TypeNoText");
                m_btnThresh.SetBinding(ContentControl.ContentProperty, "CompThreshText");
                m_btnRatio.SetBinding(ContentControl.ContentProperty, "CompRatioText");
                m_btnKneeType.SetBinding(ContentControl.ContentProperty, "CompKneeTypeText");
                m_btnCAttack.SetBinding(ContentControl.ContentProperty, "CompAttackText");
                m_btnCRelease.SetBinding(ContentControl.ContentProperty, "CompReleaseText");
                m_btnCGain.SetBinding(ContentControl.ContentProperty, "CompGainText");
                // The compressor and leveler on/off buttons both show BoxOnOffText, because both
                // reflect the same single IsBoxOn flag.
                m_btnCompOn.SetBinding(ContentControl.ContentProperty, "BoxOnOffText");
                m_btnTargetLevel.SetBinding(ContentControl.ContentProperty, "LevelerTargetLevelText");
                m_btnMaxGain.SetBinding(ContentControl.ContentProperty, "LevelerMaxGainText");
                m_btnLAttack.SetBinding(ContentControl.ContentProperty, "LevelerAttackText");
                m_btnLRelease.SetBinding(ContentControl.ContentProperty, "LevelerReleaseText");
                m_btnLevelerOn.SetBinding(ContentControl.ContentProperty, "BoxOnOffText");

                // Assigned explicitly, even though SWITCH is also the enum's default, so the mode
                // is visible here.
                DispMode = DISPMODE.SWITCH;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                // The exception is logged and then rethrown, so a failed construction still
                // reaches the caller. The click handlers below, by contrast, log and swallow.
                throw;
            }

        }

        /// <summary>
        /// Builds a panel bound at once to objCompLeveler with a fixed display mode. BindObject
        /// runs while DispMode still holds its default SWITCH, so the object is bound, protection
        /// is wired up and the grids are chosen. Only afterwards is DispMode narrowed to nDispMode,
        /// and ShowOrHideControls is run again to apply the narrower mode. Moving the DispMode
        /// assignment above BindObject would make BindObject skip all its binding for the ONLY
        /// modes.
        /// </summary>
        public CompLevelerPanel(DISPMODE nDispMode, CompLevelerObj objCompLeveler)
        {
            try
            {
                InitializeComponent();

                // objCompLeveler must not be null, because BindObject reads its ChArea right away.
                BindObject(objCompLeveler);
                DispMode = nDispMode;

                // The type button is always bound. The two groups below are bound only when their
                // half can be shown, so in ONLYLEVELER mode the compressor buttons get no Content
                // binding, and in ONLYCOMP mode the leveler buttons get none.
                m_btnTypeNo.SetBinding(ContentControl.ContentProperty, "TypeNoText");
                if (DispMode != DISPMODE.ONLYLEVELER)
                {
                    m_btnThresh.SetBinding(ContentControl.ContentProperty, "CompThreshText");
                    m_btnRatio.SetBinding(ContentControl.ContentProperty, "CompRatioText");
                    m_btnKneeType.SetBinding(ContentControl.ContentProperty, "CompKneeTypeText");
                    m_btnCAttack.SetBinding(ContentControl.ContentProperty, "CompAttackText");
                    m_btnCRelease.SetBinding(ContentControl.ContentProperty, "CompReleaseText");
                    m_btnCGain.SetBinding(ContentControl.ContentProperty, "CompGainText");
                    m_btnCompOn.SetBinding(ContentControl.ContentProperty, "BoxOnOffText");
                }
                if (DispMode != DISPMODE.ONLYCOMP)
                {
                    m_btnTargetLevel.SetBinding(ContentControl.ContentProperty, "LevelerTargetLevelText");
                    m_btnMaxGain.SetBinding(ContentControl.ContentProperty,"LevelerMaxGainText");
                    m_btnLAttack.SetBinding(ContentControl.ContentProperty, "LevelerAttackText");
                    m_btnLRelease.SetBinding(ContentControl.ContentProperty, "LevelerReleaseText");
                    m_btnLevelerOn.SetBinding(ContentControl.ContentProperty, "BoxOnOffText");
                }
                // Re-applied here because the ShowOrHideControls call inside BindObject ran under
                // SWITCH. For example, with TypeNo Comp and nDispMode ONLYLEVELER, that earlier
                // call showed the compressor grid, and this call collapses it.
                ShowOrHideControls();
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw;
            }
        }
        #endregion

        #region Public Member
        /// <summary>
        /// Set only by BindObject, and only in SWITCH mode. Every handler reads it fresh and treats
        /// null as "nothing to edit".
        /// </summary>
        public CompLevelerObj ActiveObject { get; private set; }
        /// <summary>
        /// Private setter: the mode is fixed by a constructor and cannot be changed from outside.
        /// </summary>
        public DISPMODE DispMode { get; private set; }
        /// <summary>
        /// CLR wrapper over the private dependency property. Reading it gives the value currently
        /// supplied by the BoxProtectionManager binding.
        /// </summary>
        public ProtectionLevel ProtectionLevel
        {
            get { return (ProtectionLevel)GetValue(ProtectionLevelProperty); }
            set { SetValue(ProtectionLevelProperty, value); }
        }
        #endregion

        #region Private Function
        /// <summary>
        /// Instance side of the TypeNoText change callback. A new type text means the type may have
        /// switched, so grid visibility is recomputed.
        /// </summary>
        private void OnTypeNoTextChanged()
        {
            ShowOrHideControls();
        }
        #endregion

        #region DependencyProperty corrsponding Function
        /// <summary>
        /// Dependency-property callback. It forwards to the instance method only when d is a
        /// CompLevelerPanel, and it logs and swallows any exception so the property system never
        /// sees one.
        /// </summary>
        private static void OnTypeNoTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var control = d as CompLevelerPanel;
                if (control != null)
                    control.OnTypeNoTextChanged();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
       }
        #endregion

        #region Event Handler
        #region m_btnTypeNo_Click
        /// <summary>
        /// Opens the type-selection menu for the active object. The delegate handed to
        /// CompLevelerTypeMenu receives the chosen number and returns whether anything changed.
        /// Nothing happens when there is no object or the object is disabled.
        /// </summary>
        private void m_btnTypeNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    // Maps the menu's integer onto the enum. Only a value equal to Comp's integer
                    // gives Comp; any other number, including an unknown one, gives Leveler.
                    Func<int, bool> funcChangeTypeNo = delegate(int nTypeNo)
                         {
                             CompLevelerObj.CompLevelerTypeNo typeNo =
                                 ((nTypeNo == Convert.ToInt32(CompLevelerObj.CompLevelerTypeNo.Comp)) ?
                                 CompLevelerObj.CompLevelerTypeNo.Comp : CompLevelerObj.CompLevelerTypeNo.Leveler);

                                 // Set only if the differenct. 
                             if (clObject.TypeNo != typeNo)
                             {
                                 // On a real change the box is also switched off, so the newly
                                 // selected processor always starts disabled. Picking the current
                                 // type returns false and leaves IsBoxOn as it was.
                                 clObject.TypeNo = typeNo;
                                 clObject.IsBoxOn = false;
                                 return true;
                             }
                             else
                                 return false;
                         };

                    // The menu is built with the current TypeNo and the callback, so it can mark
                    // the current choice and report selections.
                    m_btnTypeNo.ContextMenu = new CompLevelerTypeMenu(clObject.TypeNo, funcChangeTypeNo);
                    m_btnTypeNo.ContextMenu.IsOpen = true;
                    // The menu is attached only long enough to open it. The button's ContextMenu
                    // property is cleared right after IsOpen is set.
                    m_btnTypeNo.ContextMenu = null;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region m_btnThresh_Click
        /// <summary>
        /// Edits the compressor threshold through a modal integer dialog, limited to -20..20 as
        /// passed to IntValueDlg.
        /// </summary>
        private void m_btnThresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var dlg = new IntValueDlg("Threshold Setting", "Thresh (dB)", clObject.CompThresh, -20, 20);
                    // Owning the dialog by the panel's window keeps it in front of that window and
                    // modal to it.
                    dlg.Owner = Window.GetWindow(this);
                    // ShowDialog returns a nullable bool. Only an explicit true writes the value;
                    // false or null (cancelled) leave CompThresh untouched.
                    if (dlg.ShowDialog() == true)
                    {
                        clObject.CompThresh = dlg.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        #endregion

        #region m_btnRatio_Click
        /// <summary>
        /// Lets the user pick the ratio index from CompLevelerObj.tbRatio through a SelectMenu
        /// opened as the button's context menu. The current index is passed so it can be shown as
        /// the selection. The actual write happens later, in menuRatio_Closed.
        /// </summary>
        private void m_btnRatio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var dlg = new SelectMenu(CompLevelerObj.tbRatio, clObject.CompRatio);
                    // The result is read when the menu closes, not here, because the menu opens
                    // without blocking.
                    dlg.Closed += menuRatio_Closed;
                    m_btnRatio.ContextMenu = dlg;
                    m_btnRatio.ContextMenu.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Runs when the ratio menu closes. It first detaches the menu from the button, then writes
        /// SelectedIndex only when MenuResult is true, so dismissing the menu changes nothing.
        /// </summary>
        private void menuRatio_Closed(object sender, RoutedEventArgs e)
        {
            try
            {
                m_btnRatio.ContextMenu = null;
                // ActiveObject and IsEnabled are checked again, because the object may have
                // changed or been disabled while the menu was open.
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    // The closed menu is taken from OriginalSource. If the event came from
                    // anything other than a SelectMenu, the cast gives null and nothing is
                    // written.
                    var menu = e.OriginalSource as SelectMenu;
                    if (menu != null && menu.MenuResult)
                    {
                        clObject.CompRatio = menu.SelectedIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region m_btnKneeType_Click
        /// <summary>
        /// Same open-then-apply-on-close pattern as the ratio menu, using the knee-type table.
        /// </summary>
        private void m_btnKneeType_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var dlg = new SelectMenu(CompLevelerObj.tbKneeType, clObject.CompKneeType);
                    dlg.Closed += menuKneeType_Closed;
                    m_btnKneeType.ContextMenu = dlg;
                    m_btnKneeType.ContextMenu.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Applies the chosen knee-type index only when the menu reports a confirmed selection. The
        /// button's context menu is cleared whether or not it was confirmed.
        /// </summary>
        private void menuKneeType_Closed(object sender, RoutedEventArgs e)
        {
            try
            {
                m_btnKneeType.ContextMenu = null;

                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var menu = e.OriginalSource as SelectMenu;
                    if (menu != null && menu.MenuResult)
                    {
                        clObject.CompKneeType = menu.SelectedIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region m_btnCAttack_Click
        /// <summary>
        /// Opens the compressor attack table. The current CompAttack index is the initial
        /// selection.
        /// </summary>
        private void m_btnCAttack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var dlg = new SelectMenu(CompLevelerObj.tbCompAttack, clObject.CompAttack);
                    dlg.Closed += menuCompAttack_Closed;
                    m_btnCAttack.ContextMenu = dlg;
                    m_btnCAttack.ContextMenu.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Writes the confirmed attack index back into the object after detaching the menu from its
        /// button.
        /// </summary>
        private void menuCompAttack_Closed(object sender, RoutedEventArgs e)
        {
            try
            {
                m_btnCAttack.ContextMenu = null;

                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var menu = e.OriginalSource as SelectMenu;
                    if (menu != null && menu.MenuResult)
                    {
                        clObject.CompAttack = menu.SelectedIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        #endregion

        #region m_btnCRelease_Click
        /// <summary>
        /// Opens the compressor release table. The current CompRelease index is the initial
        /// selection.
        /// </summary>
        private void m_btnCRelease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var dlg = new SelectMenu(CompLevelerObj.tbCompRelease, clObject.CompRelease);
                    dlg.Closed += menuCompRelease_Closed;
                    m_btnCRelease.ContextMenu = dlg;
                    m_btnCRelease.ContextMenu.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Writes the confirmed release index back into the object after detaching the menu from
        /// its button.
        /// </summary>
        private void menuCompRelease_Closed(object sender, RoutedEventArgs e)
        {
            try
            {
                m_btnCRelease.ContextMenu = null;

                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var menu = e.OriginalSource as SelectMenu;
                    if (menu != null && menu.MenuResult)
                    {
                        clObject.CompRelease = menu.SelectedIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        #endregion

        #region m_btnCGain_Click
        /// <summary>
        /// Compressor make-up gain in whole dB, limited by the dialog to -70..10.
        /// </summary>
        private void m_btnCGain_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var dlg = new IntValueDlg("Gain Setting", "Gain (dB)", clObject.CompGain, -70, 10);
                    dlg.Owner = Window.GetWindow(this);
                    if (dlg.ShowDialog() == true)
                    {
                        clObject.CompGain = dlg.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        #endregion

        #region m_btnTargetLevel_Click
        /// <summary>
        /// Leveler target level in whole dB, limited by the dialog to -20..10.
        /// </summary>
        private void m_btnTargetLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var dlg = new IntValueDlg("Target Level Setting", "Level (dB)", clObject.LevelerTargetLevel, -20, 10);
                    dlg.Owner = Window.GetWindow(this);
                    if (dlg.ShowDialog() == true)
                    {
                        clObject.LevelerTargetLevel = dlg.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        #endregion

        #region m_btnMaxGain_Click
        /// <summary>
        /// Leveler maximum gain in whole dB, limited by the dialog to 0..20, so it cannot be set
        /// negative from this dialog.
        /// </summary>
        private void m_btnMaxGain_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var dlg = new IntValueDlg("Max Gain Setting", "Gain (dB)", clObject.LevelerMaxGain, 0, 20);
                    dlg.Owner = Window.GetWindow(this);
                    if (dlg.ShowDialog() == true)
                    {
                        clObject.LevelerMaxGain = dlg.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        #endregion

        #region m_btnLAttack_Click
        /// <summary>
        /// Opens the leveler attack table. The current LevelerAttack index is the initial
        /// selection.
        /// </summary>
        private void m_btnLAttack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var dlg = new SelectMenu(CompLevelerObj.tbLevelerAttack, clObject.LevelerAttack);
                    dlg.Closed += menuLevelerAttack_Closed;
                    m_btnLAttack.ContextMenu = dlg;
                    m_btnLAttack.ContextMenu.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Writes the confirmed leveler attack index back into the object after detaching the menu
        /// from its button.
        /// </summary>
        private void menuLevelerAttack_Closed(object sender, RoutedEventArgs e)
        {
            try
            {
                m_btnLAttack.ContextMenu = null;

                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var menu = e.OriginalSource as SelectMenu;
                    if (menu != null && menu.MenuResult)
                    {
                        clObject.LevelerAttack = menu.SelectedIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region m_btnLRelease_Click
        /// <summary>
        /// Opens the leveler release table. The current LevelerRelease index is the initial
        /// selection.
        /// </summary>
        private void m_btnLRelease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var dlg = new SelectMenu(CompLevelerObj.tbLevelerRelease, clObject.LevelerRelease);
                    dlg.Closed += menuLevelerRelease_Closed;
                    m_btnLRelease.ContextMenu = dlg;
                    m_btnLRelease.ContextMenu.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Writes the confirmed leveler release index back into the object after detaching the menu
        /// from its button.
        /// </summary>
        private void menuLevelerRelease_Closed(object sender, RoutedEventArgs e)
        {
            try
            {
                m_btnLRelease.ContextMenu = null;

                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    var menu = e.OriginalSource as SelectMenu;
                    if (menu != null && menu.MenuResult)
                    {
                        clObject.LevelerRelease = menu.SelectedIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        #endregion

        #region m_spnThresh_Click
        /// <summary>
        /// Spin handler: the clicked half is reported through e.OriginalSource as a
        /// SpinButton.CLICK value. UP adds 1 dB to the threshold and DOWN subtracts 1. The panel
        /// does no range check, unlike the -20..20 dialog.
        /// </summary>
        private void m_spnThresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    // Equals(object, object) is used because OriginalSource is typed as object and
                    // holds the boxed enum value, so a plain == would compare references.
                    if (Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        clObject.CompThresh += 1;
                    }
                    else if (Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        clObject.CompThresh -= 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region m_spnRatio_Click
        /// <summary>
        /// Steps the ratio index in the opposite direction to the other spin buttons: UP decrements
        /// the index and DOWN increments it. For example, index 3 with UP becomes 2. The panel
        /// checks no bounds on the index.
        /// </summary>
        private void m_spnRatio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    if (Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        clObject.CompRatio -= 1;
                    }
                    else if (Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        clObject.CompRatio += 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region m_spnKneeType_Click
        /// <summary>
        /// Like ratio, UP moves the knee-type index down by one and DOWN moves it up by one, with
        /// no bounds check in the panel.
        /// </summary>
        private void m_spnKneeType_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    if (Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        clObject.CompKneeType -= 1;
                    }
                    else if (Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        clObject.CompKneeType += 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }


        }
        #endregion

        #region m_spnCAttack_Click
        /// <summary>
        /// UP increments and DOWN decrements the compressor attack index, one table step per click.
        /// </summary>
        private void m_spnCAttack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    if (Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        clObject.CompAttack += 1;
                    }
                    else if (Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        clObject.CompAttack -= 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region m_spnCRelease_Click
        /// <summary>
        /// UP increments and DOWN decrements the compressor release index, one table step per
        /// click.
        /// </summary>
        private void m_spnCRelease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    if (Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        clObject.CompRelease += 1;
                    }
                    else if (Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        clObject.CompRelease -= 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region m_spnCGain_Click
       /// <summary>
       /// Steps the compressor gain by 1 dB per click. The panel does not enforce the -70..10 range
       /// used by the dialog.
       /// </summary>
       private void m_spnCGain_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    if (Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        clObject.CompGain += 1;
                    }
                    else if (Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        clObject.CompGain -= 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region m_spnTargetLevel_Click
       /// <summary>
       /// Steps the leveler target level by 1 dB per click, with no range check in the panel.
       /// </summary>
       private void m_spnTargetLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    if (Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        clObject.LevelerTargetLevel += 1 ;
                    }
                    else if (Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        clObject.LevelerTargetLevel -= 1 ;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region m_spnMaxGain_Click
        /// <summary>
        /// Steps the leveler maximum gain by 1 dB per click. Nothing here stops DOWN from going
        /// below the dialog's 0 limit.
        /// </summary>
        private void m_spnMaxGain_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    if (Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        clObject.LevelerMaxGain += 1;
                    }
                    else if (Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        clObject.LevelerMaxGain -= 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region m_spnLAttack_Click
        /// <summary>
        /// UP increments and DOWN decrements the leveler attack index, one table step per click.
        /// </summary>
        private void m_spnLAttack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    if (Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        clObject.LevelerAttack += 1;
                    }
                    else if (Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        clObject.LevelerAttack -= 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region m_spnLRelease_Click
        /// <summary>
        /// UP increments and DOWN decrements the leveler release index, one table step per click.
        /// </summary>
        private void m_spnLRelease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompLevelerObj clObject = ActiveObject;
                if (clObject != null && clObject.IsEnabled)
                {
                    if (Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        clObject.LevelerRelease += 1;
                    }
                    else if (Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        clObject.LevelerRelease -= 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion


        #region OnProtectionLevelChanged
        /// <summary>
        /// Dependency-property callback for ProtectionLevel. It forwards to the instance method
        /// that refreshes IsEnabled on every control, and it logs and swallows exceptions.
        /// </summary>
        private static void OnProtectionLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var control = d as CompLevelerPanel;
                if (control != null)
                    control.OnProtectionLevelChanged();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion
        #endregion

        #region IBindObject implementation
        /// <summary>
        /// Editing is allowed when the box's protection level is at or below the logged-on user's
        /// level. For example, equal levels allow editing, while a protection level above the
        /// user's level disables every editing control.
        /// </summary>
        protected bool IsEnableEdit()
        {
            if (ProtectionLevel <= DataDynamic.UserLogonLevel)
                return true;

            return false;
        }

        /// <summary>
        /// Binds the panel to objCompLeveler. Output channels always lose the type selector grid,
        /// whatever the mode. Everything else is done only in SWITCH mode: ActiveObject is set,
        /// ProtectionLevel is bound to the box-protection entry for this unit, area, channel and
        /// comp box, and all button DataContexts are pointed at the object. In other modes a call
        /// only applies the type-grid rule and leaves ActiveObject unchanged.
        /// </summary>
        public void BindObject(CompLevelerObj objCompLeveler)
        {
            if (objCompLeveler.ChArea == CHAREA.Output)
                m_grdType.Visibility = Visibility.Collapsed;

            if (DispMode == DISPMODE.SWITCH)
            {
                ActiveObject = objCompLeveler;

                switch (objCompLeveler.ChArea)
                {
                    case CHAREA.Input:
                        // The box index is the comp entry of the input box order, so protection
                        // follows the input compressor box of this channel.
                        SetBinding(ProtectionLevelProperty,
                            BoxProtectionManager.CreateBinding(objCompLeveler.UnitID, objCompLeveler.ChArea, objCompLeveler.Channel, Convert.ToInt32(InputBoxOrder.IN_COMP)));
                        break;
                    case CHAREA.Output:
                        // The output side uses the output box order's comp entry instead of the
                        // input one.
                        SetBinding(ProtectionLevelProperty,
                            BoxProtectionManager.CreateBinding(objCompLeveler.UnitID, objCompLeveler.ChArea, objCompLeveler.Channel, Convert.ToInt32(OutBoxOrder.OUT_COMP)));
                        break;
                }

                // TypeNoText is bound with an explicit Source rather than through DataContext, so
                // the panel's own property tracks the object and its change callback keeps grid
                // visibility in step.
                var bindTypeNo = new Binding("TypeNoText");
                bindTypeNo.Source = ActiveObject;
                SetBinding(TypeNoTextProperty, bindTypeNo);

                // No Source is given: the two-way IsBoxOn bindings resolve against each toggle
                // button's DataContext, which is assigned a few lines below. Toggling either
                // button therefore writes the object's single IsBoxOn flag.
                var bindBoxOn = new Binding("IsBoxOn");
                bindBoxOn.Mode = BindingMode.TwoWay;
                m_btnCompOn.SetBinding(ToggleButton.IsCheckedProperty, bindBoxOn);

                var bindBoxOn2 = new Binding("IsBoxOn");
                bindBoxOn2.Mode = BindingMode.TwoWay;
                m_btnLevelerOn.SetBinding(ToggleButton.IsCheckedProperty, bindBoxOn2);

                // Setting each button's DataContext is what makes the path-only Content bindings
                // from the constructor resolve against this object.
                m_btnTypeNo.DataContext = ActiveObject;
                m_btnThresh.DataContext = ActiveObject;
                m_btnRatio.DataContext = ActiveObject;
                m_btnKneeType.DataContext = ActiveObject;
                m_btnCAttack.DataContext = ActiveObject;
                m_btnCRelease.DataContext = ActiveObject;
                m_btnCGain.DataContext = ActiveObject;
                m_btnCompOn.DataContext = ActiveObject;
                m_btnTargetLevel.DataContext = ActiveObject;
                m_btnMaxGain.DataContext = ActiveObject;
                m_btnLAttack.DataContext = ActiveObject;
                m_btnLRelease.DataContext = ActiveObject;
                m_btnLevelerOn.DataContext = ActiveObject;

                // The name label is bound to the object's NameObj, not to the CompLevelerObj
                // itself.
                m_lblName.SetBinding(TextBlock.TextProperty, "Name");
                m_lblName.DataContext = ActiveObject.NameObj;

                // Applies the initial visibility for the freshly bound object's type.
                ShowOrHideControls();
            }
        }

        /// <summary>
        /// Shows at most one of the compressor and leveler grids. TypeNo chooses the candidate, and
        /// DispMode can still collapse it: for example, Leveler under ONLYCOMP collapses both. With
        /// no ActiveObject the current visibility is left unchanged.
        /// </summary>
        private void ShowOrHideControls()
        {
            CompLevelerObj clObject = ActiveObject;
            if (clObject != null)
            {
                if (clObject.TypeNo == CompLevelerObj.CompLevelerTypeNo.Comp)
                {
                    if (DispMode != DISPMODE.ONLYLEVELER)
                        m_grdComp.Visibility = Visibility.Visible;
                    else
                        m_grdComp.Visibility = Visibility.Collapsed;
                    m_grdLeveler.Visibility = Visibility.Collapsed;
                }
                else
                {
                    m_grdComp.Visibility = Visibility.Collapsed;
                    if (DispMode != DISPMODE.ONLYCOMP)
                        m_grdLeveler.Visibility = Visibility.Visible;
                    else
                        m_grdLeveler.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion

        #region ISetActiveExpression implementation
        /// <summary>
        /// Marks the panel as active or inactive. Active uses the shared ActiveBorder colour;
        /// inactive uses Transparent, which hides the marker without changing layout.
        /// </summary>
        public void SetActiveExpression(bool bActive)
        {
            var clrBrush = bActive
                ? ColorAttribute.GetAttribute(BoxButtonParts.ActiveBorder)
                : Brushes.Transparent;

            // The outer frame rectangle is filled, while the compressor and leveler frames only
            // get the colour on their outline.
            m_rectFrame.Fill = clrBrush;
            m_rectFrameComp.Stroke = clrBrush;
            m_rectFrameLeveler.Stroke = clrBrush;
        }
        #endregion
        #region OnProtectionLevelChanged
        /// <summary>
        /// Applies the result of IsEnableEdit to every editing button and spin button of both
        /// halves, including the type button and both on/off toggles, whether or not their half is
        /// currently visible. The visible grid follows on its own, because the grids themselves are
        /// not disabled here.
        /// </summary>
        protected void OnProtectionLevelChanged()
        {
            bool bEnalbed = IsEnableEdit();

            m_btnTypeNo.IsEnabled = bEnalbed;
            m_btnThresh.IsEnabled = bEnalbed;
            m_spnThresh.IsEnabled = bEnalbed;
            m_btnRatio.IsEnabled = bEnalbed;
            m_spnRatio.IsEnabled = bEnalbed;
            m_btnKneeType.IsEnabled = bEnalbed;
            m_spnKneeType.IsEnabled = bEnalbed;
            m_btnCAttack.IsEnabled = bEnalbed;
            m_spnCAttack.IsEnabled = bEnalbed;
            m_btnCRelease.IsEnabled = bEnalbed;
            m_spnCRelease.IsEnabled = bEnalbed;
            m_btnCGain.IsEnabled = bEnalbed;
            m_spnCGain.IsEnabled = bEnalbed;
            m_btnCompOn.IsEnabled = bEnalbed;

            m_btnTargetLevel.IsEnabled = bEnalbed;
            m_spnTargetLevel.IsEnabled = bEnalbed;
            m_btnMaxGain.IsEnabled = bEnalbed;
            m_spnMaxGain.IsEnabled = bEnalbed;
            m_btnLAttack.IsEnabled = bEnalbed;
            m_spnLAttack.IsEnabled = bEnalbed;
            m_btnLRelease.IsEnabled = bEnalbed;
            m_spnLRelease.IsEnabled = bEnalbed;
            m_btnLevelerOn.IsEnabled = bEnalbed;

        }
        #endregion
    }
}
