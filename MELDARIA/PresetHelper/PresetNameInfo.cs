/*
 * Holds one memory's number and its editable name, and raises PropertyChanged for MemoryName on
 * each set so that a bound control shows the new text.
 */
using System.ComponentModel;

namespace MELDARIA.PresetHelper
{
	public class PresetNameInfo : INotifyPropertyChanged
	{
		private string m_sMemoryName;

		/// <summary>
		/// The constructor stores the name directly and raises no notification.
		/// </summary>
		public PresetNameInfo( int nMemoryNo, string sMemoryName )
		{
			MemoryNo = nMemoryNo;
			m_sMemoryName = sMemoryName;
		}

		public int MemoryNo
		{
			get;
			private set;
		}

		public string MemoryName 
		{ 
			get
			{
				return m_sMemoryName;
			} 

			set
			{
				m_sMemoryName = value;
				NotifyPropertyChange( "MemoryName" );
			} 
		}

		#region INotifyPropertyChanged メンバ

		private void NotifyPropertyChange( string name )
		{
			if ( PropertyChanged != null )
			{
				PropertyChanged( this, new PropertyChangedEventArgs( name ) );
			}
		}

		public virtual event PropertyChangedEventHandler PropertyChanged;
		#endregion
	}
}
