/*
 * Shows a memory's label and a text box bound to the MemoryName of its PresetNameInfo. Edits to
 * the box flow back into that info object, which the settings window later compares with the
 * original names.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;


namespace MELDARIA.PresetHelper
{
	/// <summary>
	/// PresetNamePanel.xaml の相互作用ロジック
	/// </summary>
	public partial class PresetNamePanel : UserControl
	{
		public PresetNamePanel( PresetNameInfo info )
		{
			try
			{
				InitializeComponent();

				DockPanel.SetDock( this, Dock.Top );
				m_lblTitle.Text = string.Format( "Memory {0}:", info.MemoryNo );

				Binding bind = new Binding( "MemoryName" );
				bind.Source = info;
				// Needed for TargetUpdated to fire, and that handler selects all text whenever a
				// name is pushed into the box.
				bind.NotifyOnTargetUpdated = true;
				m_edtName.SetBinding( TextBox.TextProperty, bind );
			}
			catch ( Exception ex )
			{
				LoggingHelper.ErrorLog( ex );
				throw ex;
			}
		}

		private void m_edtName_TargetUpdated( object sender, DataTransferEventArgs e )
		{
			try
			{
				m_edtName.SelectAll();
			}
			catch ( Exception ex )
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		private void m_edtName_LostFocus( object sender, RoutedEventArgs e )
		{
			try
			{
				m_edtName.SelectAll();
			}
			catch ( Exception ex )
			{
				LoggingHelper.ErrorLog( ex );
			}
		}
	}
}
