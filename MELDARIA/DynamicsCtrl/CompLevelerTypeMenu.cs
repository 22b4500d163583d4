/*
 * Builds a context menu with one checkable item per comp/leveler type, with the current type
 * checked. Each item is wired to a shared static RoutedCommand whose name is the enum member name.
 * Choosing an item parses that name back to the enum, converts it to an int and passes it to the
 * delegate given to the constructor.
 */
using System;

using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.WPFHelper;


namespace MELDARIA.DynamicsCtrl
{
	/// <summary>
	/// CompLevelerTypeMenu の概要の説明です
	/// </summary>
	public class CompLevelerTypeMenu : ContextMenu
	{
		/// <summary>
		/// Command names equal the enum member names. SearchCommand relies on this to find a
		/// command for a type, and cmdBind_Executed relies on it to recover the type from a
		/// command.
		/// </summary>
		static RoutedCommand[] aryCommand =
		{
			new RoutedCommand( CompLevelerObj.CompLevelerTypeNo.Comp.ToString(), typeof(CompLevelerTypeMenu) ),
			new RoutedCommand( CompLevelerObj.CompLevelerTypeNo.Leveler.ToString(), typeof(CompLevelerTypeMenu) ),
		};


		CompLevelerObj.CompLevelerTypeNo m_typeCurrent;
		/// <summary>
		/// Receives the chosen type as an int; its bool result is not read here.
		/// </summary>
		Func<int,bool> m_dlgSetType;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="typeCurrent"></param>
		/// <param name="dlgSetType"></param>
		public CompLevelerTypeMenu( CompLevelerObj.CompLevelerTypeNo typeCurrent, Func<int,bool> dlgSetType )
		{
			try
			{
                m_typeCurrent = typeCurrent;
				m_dlgSetType = dlgSetType;
				this.FontSize = 11.0;
				this.AddItem( "_Comp", CompLevelerObj.CompLevelerTypeNo.Comp, false );
				this.AddItem( "_Leveler", CompLevelerObj.CompLevelerTypeNo.Leveler, false );
			}
			catch ( Exception e )
			{
				LoggingHelper.ErrorLog( e );
				throw e;
			}
		}


		void cmdBind_Executed( object sender, ExecutedRoutedEventArgs e )
		{
			try
			{
				RoutedCommand command = e.Command as RoutedCommand;
				if ( command != null )
				{
					// For example, the command named after Leveler parses to
					// CompLevelerTypeNo.Leveler and is passed on as that member's integer value.
					int nKind = Convert.ToInt32( Enum.Parse( typeof(CompLevelerObj.CompLevelerTypeNo), command.Name ) );
					m_dlgSetType( nKind );
				}
			}
			catch ( Exception ex )
			{
				// Errors are logged and not rethrown, so a failing setter does not propagate out
				// of the command handler.
				LoggingHelper.ErrorLog( ex );
			}
		}
		void cmdBind_CanExecute( object sender, CanExecuteRoutedEventArgs e )
		{
			e.CanExecute = true;
		}


		/// <summary>
		/// Linear search by name that returns null when no command matches; AddItem then adds
		/// neither an item nor a binding.
		/// </summary>
		static RoutedCommand SearchCommand( CompLevelerObj.CompLevelerTypeNo nKind )
		{
			RoutedCommand command = null;
			foreach ( RoutedCommand cmd in aryCommand )
			{
				if ( cmd.Name == nKind.ToString() )
				{
					command = cmd;
					break;
				}
			}
			return command;
		}
		void AddItem( string sHeader, CompLevelerObj.CompLevelerTypeNo nKind, bool bSeparator )
		{
			RoutedCommand commandSelect = SearchCommand( nKind );
			if ( commandSelect != null )
			{
				CommandBinding bind = new CommandBinding( commandSelect );
				bind.Executed += new ExecutedRoutedEventHandler( cmdBind_Executed );
				bind.CanExecute += new CanExecuteRoutedEventHandler( cmdBind_CanExecute );
				MenuItem item = new MenuItem();
				item.Header = sHeader;
				item.Command = commandSelect;
				if ( m_typeCurrent == nKind )
				{
					item.IsChecked = true;
				}
				this.Items.Add( item );
				if ( bSeparator )
				{
					item = new MenuItem();
					this.Items.Add( new Separator() );
				}
				// Each call adds its own binding to this menu's CommandBindings, so the items have
				// separate bindings that share the same two handlers.
				this.CommandBindings.Add( bind );
			}
		}
	}
}
