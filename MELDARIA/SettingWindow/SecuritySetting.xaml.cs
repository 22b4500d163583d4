/*
 * Dialog for editing user-level security: an on/off switch with a passcode, plus four
 * ProtectionLevel settings for unit configuration, names, memory store and change-safe. The caller
 * sets the public properties before showing the dialog. Window_Loaded copies them into the check
 * box and four combo boxes, and the OK handler copies the controls back before closing with
 * DialogResult true. FillContents builds each combo's list. It offers Mid and High only to a High
 * logon or when the setting is already at index 2 or above, and locks the combo in the latter case
 * when the logon is below High. Checking the box asks for a new passcode through
 * PasswordSettingDialog.
 */
#region Using Directives
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Data;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data.Properties;
#endregion

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// 保护层级组合成的类别
    /// </summary>
    class ProtectLevel
    {
        public ProtectLevel()
        {
        }
        /// <summary>
        /// 层级名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }
		/// <summary>
		/// 对应的细节名称
		/// </summary>
		public string Detail 
		{ 
			get; 
			set; 
		}
	}

    /// <summary>
    /// Security Setting Dialog
    /// </summary>
    public partial class SecuritySetting : Window
    {
        /// <summary>
        /// 有无登入
        /// </summary>
        public bool IsUserLevelOn
        {
            get;
            set;
        }
        /// <summary>
        /// 是否加密用资料
        /// </summary>
        public byte[] PasscodeData
        {
            // The passcode is replaced with the dialog's result whenever a password is set, and
            // with a fresh 16-byte array when the unchecked branch runs; otherwise it keeps the
            // caller's value.
            get;
            set;
        }
        /// <summary>
        /// 装置架构保护
        /// </summary>
        public ProtectionLevel UnitConfig
        {
            // Each ProtectionLevel property is used as a combo index: its numeric value selects
            // the item on load, and the selected index is cast back on OK.
            get;
            set;
        }
        /// <summary>
        /// 名称设定保护
        /// </summary>
        public ProtectionLevel NameSetting
        {
            get;
            set;
        }
        /// <summary>
        /// 记忆储存保护
        /// </summary>
        public ProtectionLevel MemoryStore
        {
            get;
            set;
        }
        /// <summary>
        /// 安全切换保护
        /// </summary>
        public ProtectionLevel ChangeSafe
        {
            get;
            set;
        }
        /// <summary>
        /// 建构式
        /// </summary>
        /// <exception cref="Exception">窗体作成失败</exception>
        public SecuritySetting(bool bEnabled)
        {
            try
            {
                this.InitializeComponent();
                
                //国际化
                this.Title = Properties.Resources.SecuritySetting;
                this.m_chkEnable.Content = Properties.Resources.EnableUserLevel;
                this.m_btnPassword.Content = Properties.Resources.PasswordSetting;
                this.m_gbSecurity.Header = Properties.Resources.RestrictedSettings;
                this.m_tbUnit.Text = Properties.Resources.SecurityUnit;
                this.m_tbName.Text = Properties.Resources.SecurityName;
                this.m_tbStore.Text = Properties.Resources.SecurityStore;
                this.m_tbChangeSafe.Text = Properties.Resources.SecurityChangeSafe;
                this.m_btnOK.Content = Properties.Resources.OK;
                this.m_btnCancel.Content = Properties.Resources.Cancel;

                // With bEnabled false, the switch, password button, settings group and OK are all
                // disabled, and a tooltip explains why; Window_Loaded still runs its own checks
                // afterwards.
                if (!bEnabled)
                {
                    m_chkEnable.IsEnabled = false;
                    m_btnPassword.IsEnabled = false;
                    m_gbSecurity.IsEnabled = false;
                    m_btnOK.IsEnabled = false;

                    ToolTip tipMessage = new ToolTip();
                    tipMessage.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.MES_SETTING_DISABLE;
                    ToolTip = tipMessage;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
		#region Event Handler
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				//重设初始值
				m_chkEnable.IsChecked = IsUserLevelOn;
                // IsChecked is set before the Checked handler is attached below, so restoring a
                // true value does not open the password dialog. Hidden keeps the button's layout
                // space, unlike Collapsed.
                m_btnPassword.Visibility = IsUserLevelOn ? Visibility.Visible : Visibility.Hidden;

				//重新装满项目
				FillContents(m_cmbUnit, UnitConfig);
				FillContents(m_cmbName, NameSetting);
				FillContents(m_cmbStore, MemoryStore);
				FillContents(m_cmbChangeSafe, ChangeSafe);

				//重设初始值
				m_cmbUnit.SelectedIndex = Convert.ToInt32(UnitConfig);
				// Index and enum value must agree, with Off, Low, Mid and High at positions 0 to
				// 3. A stored value of 2 or more always finds a long enough list, because
				// FillContents adds Mid and High whenever the value is 2 or above.
				m_cmbName.SelectedIndex = Convert.ToInt32(NameSetting);
				m_cmbStore.SelectedIndex = Convert.ToInt32(MemoryStore);
				m_cmbChangeSafe.SelectedIndex =Convert.ToInt32(ChangeSafe);

				//设置事件处理程式
				m_chkEnable.Checked += m_chkEnable_Checked;

				//有无登入
				if (DataDynamic.UserLogonLevel < ProtectionLevel.High)
				{
					// Below a High logon the switch and password button are locked. OK is turned
					// off only when both the unit and name combos were locked by FillContents,
					// even if the store or change-safe combo is still editable.
					m_chkEnable.IsEnabled = false;
					m_btnPassword.IsEnabled = false;

					if((!m_cmbUnit.IsEnabled) && (!m_cmbName.IsEnabled))
					m_btnOK.IsEnabled = false;
					
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}
        /// <summary>
        /// 租户/密码 勾选框状态变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_chkEnable_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a nullable bool, so comparing it with true treats an indeterminate
                // state like unchecked.
                if (m_chkEnable.IsChecked == true)//勾起来要密码
                {
                    PasswordSettingDialog dlgPassword = new PasswordSettingDialog();
                    dlgPassword.Owner = this;
                    dlgPassword.ShowDialog();
                    // Cancelling the password dialog unticks the box again. That uncheck does not
                    // re-enter this handler, which is attached to Checked only.
                    if (dlgPassword.DialogResult == true)
                    {
                        //设定密码按钮显示
                        m_btnPassword.Visibility = Visibility.Visible;
                        PasscodeData = dlgPassword.PasscodeData;
                        m_btnOK.IsEnabled = true;
                    }
                    else
                    {
                        m_chkEnable.IsChecked = false;
                        m_btnPassword.Visibility = Visibility.Hidden;
                    }
                }
                else//取消是不用要密码，清除资料
                {
                    m_btnPassword.Visibility = Visibility.Hidden;
                    PasscodeData = new Byte[16];
                    m_btnOK.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// 密码设定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PasswordSettingDialog dlgPassword = new PasswordSettingDialog();
                dlgPassword.Owner = this;
                dlgPassword.ShowDialog();
                // A new passcode is kept only when the dialog returns true; cancelling leaves
                // PasscodeData as it was.
                if (dlgPassword.DialogResult == true)
                {
                    PasscodeData = dlgPassword.PasscodeData;
                    m_btnOK.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// OK时进行储存工作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region 从画面复原
                // IsUserLevelOn and the four levels are written back only in this handler.
                IsUserLevelOn = m_chkEnable.IsChecked == true;
                // If a combo has no selection, SelectedIndex is -1 and the cast gives a
                // ProtectionLevel of -1.
                UnitConfig = ((ProtectionLevel)(m_cmbUnit.SelectedIndex));
                NameSetting = ((ProtectionLevel)(m_cmbName.SelectedIndex));
                MemoryStore = ((ProtectionLevel)(m_cmbStore.SelectedIndex));
                ChangeSafe = ((ProtectionLevel)(m_cmbChangeSafe.SelectedIndex));
                #endregion

                //关掉当前画面
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion
        #region Private Method
        private void FillContents(ComboBox cmbTarget, ProtectionLevel nSelectedLevel)
        {
            // A new collection is built for each combo, so the four combos never share items and
            // can get lists of different length.
            ObservableCollection<ProtectLevel> observableCollection = new ObservableCollection<ProtectLevel>()
            {
                new ProtectLevel
                {
                    Name = "Off",
					Detail=Properties.Resources.ProtectOff
                },
                new ProtectLevel
                {
                    Name = "Low",
					Detail=Properties.Resources.ProtectLow
                },
                //只有管理员以上，能设定铲层级
				//只有原本设定值高于1，代表原本管理员以上设定的
				//加入
                
            };
			//没登入管理员，那原本不是管理员设定的
			//原本也不是铲以下层级，则加入铲层级，给他设定

			//高层级设定时
			//已经是管理员等级 -> 直接加入
			//不是管理员 or 原本不是管理员设定 -> 不加入 -> 锁操作

		if ((DataDynamic.UserLogonLevel >= ProtectionLevel.High) ||
			((int)nSelectedLevel >= 2))
		{
			// Mid and High are added together. For example, a logon below High with a stored 1
			// gets just Off and Low, while the same logon with a stored 3 gets all four entries.
			observableCollection.Add(
				new ProtectLevel
				{
					Name = "Mid",
					Detail = Properties.Resources.ProtectMid
				});
			observableCollection.Add(
				new ProtectLevel
				{
					Name = "High",
					Detail = Properties.Resources.ProtectHigh
				});//用第二顺位
			// When the logon is below High and the setting is already at Mid or High, the value
			// stays visible but the combo is disabled so it cannot be changed.
			if ((DataDynamic.UserLogonLevel < ProtectionLevel.High) &&
				(int)nSelectedLevel >= 2)
			{
				cmbTarget.IsEnabled = false;
			}
		}

			

            cmbTarget.ItemsSource = CollectionViewSource.GetDefaultView(observableCollection);

            // Keyboard text search matches the short Name, such as "Off" or "Low", rather than the
            // translated Detail.
            TextSearch.SetTextPath(cmbTarget, "Name");
        }
        #endregion

        
    }
}
