/*
 * A panel for one automix object that holds a group button, an on/off toggle, a channel name label
 * and a frame that is outlined when the panel is active. The constructor binds the toggle by path
 * only, so it resolves once BindObject sets the toggle's DataContext to the object. BindObject
 * wires everything just once, including a ProtectionLevel binding supplied by BoxProtectionManager
 * for the object's unit, area and channel. Each change of ProtectionLevel runs a callback that
 * enables or disables the group and toggle buttons by comparing the level with the user's logon
 * level.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.DynamicsCtrl
{
	public partial class NOMPanel : System.Windows.Controls.UserControl, IBindAutomixObject, ISetActiveExpression
	{

    #region Attributes

		private bool m_bBinded = false;

    #endregion  // Attributes


    #region Constructors

		public NOMPanel()
		{
      try
      {
				InitializeComponent();

				// NOM ON 체크 버튼의 바인딩.
				var binding = new System.Windows.Data.Binding("IsNOMOn");
				// TwoWay makes a click on the toggle write IsNOMOn back to the bound object.
				binding.Mode = System.Windows.Data.BindingMode.TwoWay;

				m_btnNOMOn.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, binding);
				m_btnNOMOn.SetBinding(System.Windows.Controls.ContentControl.ContentProperty, "NOMOnOffText");

			}
      catch(Exception ex)
      {
				LoggingHelper.ErrorLog(ex);
				throw ex;
      }
		}

    #endregion  // Constructors


    #region Private Event Handler

		private void m_btnGroup_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// 그룹 선택
			// resource를 가져오고 menu open 한다:
			try
			{
				// A fresh menu is built on each click from the current group, with SetGroup passed
				// in so a choice made in the menu goes back to the object.
				m_btnGroup.ContextMenu = new GroupTypeMenu(ActiveObject.Group, ActiveObject.SetGroup);

				// Menu가 올라온다:
				m_btnGroup.ContextMenu.IsOpen = true;
				// Detaching the menu right after opening it keeps a later right-click on the
				// button from reopening this same menu.
				m_btnGroup.ContextMenu = null;
			}
			catch(Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}
    #endregion  // Private Event Handler


    #region Event handler - depency property

		/// <summary>
		/// No default value is given, so the property starts at the enum's default, and the
		/// callback runs only when the bound value differs from it.
		/// </summary>
		private static readonly System.Windows.DependencyProperty ProtectionLevelProperty = System.Windows.DependencyProperty.Register(
			"ProtectionLevel",
			typeof(MELDARIA.LANVEMEX.Data.ProtectionLevel),
			typeof(NOMPanel),
			new FrameworkPropertyMetadata(new PropertyChangedCallback(OnProtectionLevelChanged)));

		private static void OnProtectionLevelChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
      try
      {
				// Using as makes the callback ignore any object that is not a NOMPanel.
				NOMPanel ctrl = d as NOMPanel;
				if(ctrl != null)
				{
					ctrl.OnProtectionLevelChanged();
				}
      }
      catch(Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
      }
		}

    #endregion  // Event Handler



    #region Properties

		public AutomixObj ActiveObject { get; private set; }
		public MELDARIA.LANVEMEX.Data.ProtectionLevel ProtectionLevel
		{
			get { return (MELDARIA.LANVEMEX.Data.ProtectionLevel)this.GetValue(ProtectionLevelProperty); }
			set { this.SetValue(ProtectionLevelProperty, value); }
		}

    #endregion  // Properties


    #region Public Function

		/// <summary>
		/// Editing is allowed when the panel's protection level is at or below the logon level; a
		/// panel protected above the user's level is locked.
		/// </summary>
		protected bool IsEnableEdit()
		{
			// Locked 수준이 상위 버튼일때 편집 버튼은 압력이 들어가지 않아야 한다.
			if(ProtectionLevel <= DataDynamic.UserLogonLevel)
				return true;

			return false;
		}

		public void BindObject(AutomixObj objAutomix)
		{
			// Once the flag is set, any later call is ignored, even one made with a different
			// object.
			if(!m_bBinded)		// 여러 번 Binding 되지 않도록 보호 코드 추가.
			{
				m_bBinded = true;

				// 엑티브 오브젝트 선택
				ActiveObject = objAutomix;

				// 프로텍션 바인딩
				this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(
					objAutomix.UnitID, objAutomix.ChArea, objAutomix.Channel, Convert.ToInt32(InputBoxOrder.IN_AUTOMIX)));

				var bindingGroup = new System.Windows.Data.Binding("GroupText");
				bindingGroup.Source = ActiveObject;
				bindingGroup.NotifyOnTargetUpdated = true;

				((MELDARIA.LegacyControls.MenuGroupButton)m_btnGroup).SetBinding(MELDARIA.LegacyControls.MenuGroupButton.TextContentProperty, bindingGroup);
				((MELDARIA.LegacyControls.MenuGroupButton)m_btnGroup).SetBinding(MELDARIA.LegacyControls.MenuGroupButton.GroupContentProperty, bindingGroup);

				// NOM ON OFF 버튼.
				m_btnNOMOn.DataContext = ActiveObject;

				// 채널 명 텍스트 바인딩.
				m_lblName.SetBinding(System.Windows.Controls.TextBlock.TextProperty, "Name");
				// The label's DataContext is NameObj, not ActiveObject, so the "Name" path
				// resolves on NameObj.
				m_lblName.DataContext = ActiveObject.NameObj;
			}
		}

		// Active 표시.
		public void SetActiveExpression(bool bActive)
		{
			// An inactive panel keeps its frame but makes the border invisible.
			Brush br = bActive ? ColorAttribute.GetAttribute(BoxButtonParts.ActiveBorder) : Brushes.Transparent;
			m_rectFrame.Stroke = br;
		}

    #endregion  // Public Function


    #region Protected Function

		protected void OnProtectionLevelChanged()
		{
			// The group button and the toggle always share the same enabled state.
			bool bEnable = IsEnableEdit();
			m_btnGroup.IsEnabled = bEnable;
			m_btnNOMOn.IsEnabled = bEnable;
		}
    #endregion  // Protected Function
  }
}
