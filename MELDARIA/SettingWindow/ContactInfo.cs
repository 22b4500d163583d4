/*
 * Wraps one numbered contact closure entry for display and editing. The constructor copies the
 * function, parameter, control, position and selection from a ContactClosureInfo. Each setter
 * raises PropertyChanged for its raw value and for its matching text property, so bound views
 * refresh both. The text getters and the IsSelectable checks all branch on the current Function,
 * so the same raw integer reads differently depending on which function is set.
 */
using System;
using System.ComponentModel;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.SettingWindow.Properties;


namespace MELDARIA.SettingWindow
{
	public class ContactInfo	: INotifyPropertyChanged
	{
		/// <summary>
		/// Assigns through the property setters, so each field goes through the same notification
		/// path as a later edit; infoContact must not be null.
		/// </summary>
		public ContactInfo(int no, ContactClosureInfo infoContact)
		{
			No = no;
			Function = infoContact.Function;
			Parameter = infoContact.Parameter;
			Control = infoContact.Control;
			Position = infoContact.Position;
			Selection = infoContact.Selection;
		}


		///////////////////////////////
		// INotifyPropertyChanged members

		#region INotifyPropertyChanged members

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged with the given name; with no subscribers nothing happens.
		/// </summary>
		protected void OnPropertyChanged(string info)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(info));
		}

		#endregion







		#region property

		///////////////////////////////
		// property

		public int No
		{
			get { return m_no; }
			set
			{
				m_no = value;
				OnPropertyChanged("No");
			}
		}
		private int m_no;

		/// <summary>
		/// Only Function and FunctionText are announced here, even though the other text getters
		/// also branch on Function.
		/// </summary>
		public CCFunction Function
		{
			get { return m_function; }
			set
			{
				m_function = value;
				OnPropertyChanged("Function");
				OnPropertyChanged("FunctionText");
			}
		}
		private CCFunction m_function;

		public int Parameter
		{
			get { return m_parameter; }
			set
			{
				m_parameter = value;
				OnPropertyChanged("Parameter");
				OnPropertyChanged("ParameterText");
			}
		}
		private int m_parameter;

		public int Control
		{
			get { return m_control; }
			set
			{
				m_control = value;
				OnPropertyChanged("Control");
				OnPropertyChanged("ControlText");
			}
		}
		private int m_control;

		public int Position
		{
			get { return m_position; }
			set
			{
				m_position = value;
				OnPropertyChanged("Position");
				OnPropertyChanged("PositionText");
			}
		}
		private int m_position;

		public int Selection
		{
			get { return m_selection; }
			set
			{
				m_selection = value;
				OnPropertyChanged("Selection");
				OnPropertyChanged("SelectionText");
			}
		}
		private int m_selection;



		/// <summary>
		/// The text properties are computed on every read and hold no cached value.
		/// </summary>
		public string FunctionText
		{
			get { return GetFunctionText(); }
		}

		public string ParameterText
		{
			get { return GetParameterText(); }
		}

		public string ControlText
		{
			get { return GetControlText(); }
		}

		public string PositionText
		{
			get { return GetPositionText(); }
		}

		public string SelectionText
		{
			get { return GetSelectionText(); }
		}

		#endregion






		#region function

		///////////////////////////////
		// function

		public bool SetFunctionType(int nFunctionType)
		{
			// Casts without a range check; the result is always true and carries no failure.
			Function = (CCFunction)nFunctionType;
			
			return true;
		}

		public string GetFunctionText()
		{
			// Indexes tbFunctionText by the enum's integer value, so the table order must follow
			// CCFunction's numeric order; a negative value or 16 and above throws
			// IndexOutOfRangeException.
			return tbFunctionText[(int)Function];
		}


		public bool SetParameter(int nParameter)
		{
			Parameter = nParameter;

			return true;
		}


		public string GetParameterText()
		{
			// Only module control maps Parameter through tbModuleText: 0 gives "In 1" and 3 gives
			// "In 4", while 4 throws. Every other function shows the raw number, so 12 gives "12".
			switch (Function)
			{
			case CCFunction.IF_ModuleCtrl:
			case CCFunction.OF_ModuleCtrl:

				return tbModuleText[Parameter];

			default:
				return Parameter.ToString();
			}
		}




		public bool SetControl(int nControl)
		{
			Control = nControl;

			return true;
		}


		public string GetControlText()
		{
			// Control is a zero-based index into a two-entry table. Channel on/off and LED
			// functions read make/pulse, console switch and error status read momentary/latch, and
			// any value outside 0..1 throws.
			switch (Function)
			{
			case CCFunction.IF_ChannelOnOff:
			case CCFunction.IF_LEDCtrl:
			case CCFunction.OF_LEDCtrl:

				return tbCtrlInText[Control];


			case CCFunction.OF_ConsoleSwitch:
			case CCFunction.OF_ErrorStatus:

				return tbCtrlOutText[Control];

			default:

				return string.Empty;

			}
		}




		public bool SetPosition(int nPosition)
		{
			Position = nPosition;
		
			return true;
		}

		public string GetPositionText()
		{
			switch (Function)
			{
			case CCFunction.IF_VolumeUp:
			case CCFunction.IF_VolumeDown:
			case CCFunction.IF_ChannelOnOff:
			case CCFunction.OF_ChannelOnOff:
				// Position holds the channel area (CHAREA); 0 means no channel area.
				return Position == 0 ? Resources.None : DataConst.GetChannelTypeString((CHAREA)Position);



			case CCFunction.IF_ModuleCtrl:
			case CCFunction.OF_ModuleCtrl:

				// Position is one-based here: 1 gives "Slot 1" and 8 gives "Slot 8", while 0 or 9
				// throws IndexOutOfRangeException.
				return tbSlotText[Position - 1];



			case CCFunction.OF_ConsoleSwitch:

				// 1 to 4 give "ID1" to "ID4"; other values throw.
				return tbUnitIDText[Position - 1];


			default:

				return string.Empty;

			}
		}



		/// <summary>
		/// Holds sixteen entries in enum order. Memory, ChannelOnOff, ModuleSwitching and
		/// LEDControl each appear at two indexes.
		/// </summary>
		static readonly string[] tbFunctionText	= 
		{ 
			Resources.None,	Resources.Memory, Resources.VolumeUp, Resources.VolumeDown, Resources.ChannelOnOff, Resources.ModuleSwitching,
			Resources.LEDControl, Resources.Break, Resources.Make, Resources.Memory, Resources.ChannelOnOff, Resources.ModuleSwitching,
			Resources.LEDControl, Resources.ThroughOut, Resources.ConsoleSwitch, Resources.ErrorStatus, 
		};


		static readonly string[] tbModuleText	= { "In 1", "In 2", "In 3", "In 4" };
		static readonly string[] tbSlotText		= { "Slot 1", "Slot 2", "Slot 3", "Slot 4", "Slot 5", "Slot 6", "Slot 7", "Slot 8" };

		static readonly string[] tbUnitIDText	= { "ID1", "ID2", "ID3", "ID4" };

		static readonly string[] tbCtrlInText	= { Resources.C_Make, Resources.C_Pulse };
		static readonly string[] tbCtrlOutText	= { Resources.C_Momentary, Resources.C_Latch };
		#endregion







		#region selectable
		///////////////////////////////
		// selectable

		// parameter
		public bool IsSelectableParameter()
		{
			// Returns true for memory, module control, through-out and error status, and false for
			// every other function.
			switch (Function)
			{
			case CCFunction.IF_Memory:
			case CCFunction.IF_ModuleCtrl:
			case CCFunction.OF_Memory:
			case CCFunction.OF_ModuleCtrl:
			case CCFunction.OF_ThroughOut:
			case CCFunction.OF_ErrorStatus:
				return true;


			default:
				return false;
			}
		}


		// control
		public bool IsSelectableControl()
		{
			switch (Function)
			{
			case CCFunction.IF_ChannelOnOff:
			case CCFunction.IF_LEDCtrl:
			case CCFunction.OF_LEDCtrl:

			case CCFunction.OF_ConsoleSwitch:
			case CCFunction.OF_ErrorStatus:
				return true;


			default:
				return false;
			}
		}



		// position
		public bool IsSelectablePosition()
		{
			// Covers the functions GetPositionText formats: channel-area, slot and unit ID
			// positions.
			switch (Function)
			{
			case CCFunction.IF_VolumeUp:
			case CCFunction.IF_VolumeDown:
			case CCFunction.IF_ChannelOnOff:
			case CCFunction.OF_ChannelOnOff:
			
			case CCFunction.IF_ModuleCtrl:
			case CCFunction.OF_ModuleCtrl:

			case CCFunction.OF_ConsoleSwitch:
				return true;


			default:
				return false;
			}
		}



		// selection
		public bool IsSelectableSelection()
		{
			// Covers the same functions for which GetSelectionText returns a number.
			switch (Function)
			{
			case CCFunction.IF_VolumeUp:
			case CCFunction.IF_VolumeDown:
			case CCFunction.IF_ChannelOnOff:
			case CCFunction.OF_ChannelOnOff:

			case CCFunction.OF_ConsoleSwitch:
				return true;


			default:
				return false;
			}
		}


		// selectable
		#endregion







		public bool SetSelection(int nSelection)
		{		
			// Assigns through the property, so Selection and SelectionText are both announced; the
			// result is always true.
			Selection = nSelection;
			
			return true;
		}

		public string GetSelectionText()
		{
			switch (Function)
			{
			case CCFunction.IF_VolumeUp:
			case CCFunction.IF_VolumeDown:
			case CCFunction.IF_ChannelOnOff:
			case CCFunction.OF_ChannelOnOff:

			case CCFunction.OF_ConsoleSwitch:

				// Shown as a plain decimal number, e.g. 5 gives "5"; the other functions get an
				// empty string.
				return Selection.ToString();
			}
			
			return string.Empty;
		}
	}
}
