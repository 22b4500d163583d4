/*
 * A user control showing four attenuation buttons (A to D) and four spinners, each tied by index 0
 * to 3 to one element of the array given to BindObjects. BindObjects has to run before any click:
 * it stores the array in ActiveObjects and binds each button's text to the matching object's
 * AttnText. A button click opens an integer dialog and writes the confirmed value to Attn, while a
 * spinner click adds or subtracts 1. The click handlers log exceptions without rethrowing, so a
 * click before binding, or an index past a shorter array, is only logged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.LegacyControls;
using MELDARIA.WPFHelper;

namespace MELDARIA.DynamicsCtrl
{
	/// <summary>
	/// 한 group에 통합되어 있는 attenuation control 그룹.
	/// </summary>
	public partial class NOMAttnCtrl : System.Windows.Controls.UserControl, IBindNOMAttnObjects
	{

    #region Constructors

		public NOMAttnCtrl()
		{
      try
      {
				InitializeComponent(); 
      }
      catch(Exception ex)
			{
				// A failure in the constructor is logged and then passed on, so the control is not
				// created.
				LoggingHelper.ErrorLog(ex);
				throw ex;
      }
		}

    #endregion  // Constructors


    #region Event Handler
		private void m_btnAttnA_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				// The button letter fixes the array slot: A is index 0, B 1, C 2 and D 3, matching
				// the bindings set up in BindObjects.
				OnBtnAttnClicked(ActiveObjects[0]);
			}
			catch(Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		private void m_btnAttnB_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				OnBtnAttnClicked(ActiveObjects[1]);
			}
			catch(Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		private void m_btnAttnC_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				OnBtnAttnClicked(ActiveObjects[2]);
			}
			catch(Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		private void m_btnAttnD_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				OnBtnAttnClicked(ActiveObjects[3]);
			}
			catch(Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		private void m_spnAttnA_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				// The spinner passes its direction through OriginalSource; if that is not a
				// SpinButton.CLICK, the cast throws and the exception is only logged.
				OnSpnAttnClicked(ActiveObjects[0], (SpinButton.CLICK)e.OriginalSource);
			}
			catch(Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		private void m_spnAttnB_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				OnSpnAttnClicked(ActiveObjects[1], (SpinButton.CLICK)e.OriginalSource);
			}
			catch(Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		private void m_spnAttnC_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				OnSpnAttnClicked(ActiveObjects[2], (SpinButton.CLICK)e.OriginalSource);
			}
			catch(Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		private void m_spnAttnD_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// D Spinner의 클릭
			try
			{
				OnSpnAttnClicked(ActiveObjects[3], (SpinButton.CLICK)e.OriginalSource);
			}
			catch(Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

    #endregion  // Event Handler


    #region Properties

		/// <summary>
		/// Holds the array exactly as it was handed to BindObjects, and stays null until
		/// BindObjects is called.
		/// </summary>
		public NOMAttnObj[] ActiveObjects { get; private set; }
    #endregion  // Properties


    #region Function

		public void BindObjects(NOMAttnObj[] objects)
		{
			// active obj 를 integrated control 이 바인딩 받도록 설정입니다
			ActiveObjects = objects;

			// 버튼의 바인딩
			var bindingA = new Binding("AttnText");
			bindingA.Source = objects[0];
			// Raises TargetUpdated on the button each time AttnText pushes a new value into its
			// text.
			bindingA.NotifyOnTargetUpdated = true;
			m_btnAttnA.SetBinding(MELDARIA.LegacyControls.MenuGroupButton.TextContentProperty, bindingA);

			var bindingB = new Binding("AttnText");
			bindingB.Source = objects[1];
			bindingB.NotifyOnTargetUpdated = true;
			m_btnAttnB.SetBinding(MELDARIA.LegacyControls.MenuGroupButton.TextContentProperty, bindingB);

			var bindingC = new Binding("AttnText");
			bindingC.Source = objects[2];
			bindingC.NotifyOnTargetUpdated = true;
			m_btnAttnC.SetBinding(MELDARIA.LegacyControls.MenuGroupButton.TextContentProperty, bindingC);

			var bindingD = new Binding("AttnText");
			bindingD.Source = objects[3];
			bindingD.NotifyOnTargetUpdated = true;
			m_btnAttnD.SetBinding(MELDARIA.LegacyControls.MenuGroupButton.TextContentProperty, bindingD);
		}

		private void OnBtnAttnClicked(NOMAttnObj amObject)
		{
			// A null slot in the array makes the click do nothing.
			if(amObject != null)
			{
				// NOM Attn 편집창 출력.
				IntValueDlg dlg = new IntValueDlg("NOM Setting", "NOM Attenuation", amObject.Attn, 0, 20);
				// Ties the dialog to the window hosting this control, so it opens modal over that
				// window.
				dlg.Owner = Window.GetWindow(this);
				bool? bResult = dlg.ShowDialog();

				// ShowDialog returns bool?, so comparing with true treats both cancel (false) and
				// null as "leave Attn unchanged".
				if(bResult == true)
				{
					amObject.Attn = dlg.Value;
				}
			}
		}

		private void OnSpnAttnClicked(NOMAttnObj amObject, SpinButton.CLICK click)
		{
			if(amObject != null)
			{
				// NOM Attn 값 변경
				if(click == SpinButton.CLICK.UP)
				{
					// Each click steps by 1. Any CLICK value other than UP or DOWN changes
					// nothing.
					amObject.Attn += 1;
				}
				else if(click == SpinButton.CLICK.DOWN)
				{
					// Neither step is range-checked in this method, unlike the dialog path, which
					// is given the limits 0 and 20.
					amObject.Attn -= 1;
				}
			}
		}

    #endregion  // Function
  }
}
