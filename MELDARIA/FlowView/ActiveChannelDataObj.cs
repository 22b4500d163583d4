/*
 * Shares one selected channel across a WPF element subtree. The constructor walks the tree from a
 * start element and hands itself to every element found that implements IActiveChannelDataObj.
 * Bind ties an element's ActiveChannelData dependency property to the ActiveChannelData property
 * through a two-way binding. Assigning ActiveChannelData raises PropertyChanged, which is how
 * bound elements learn of the new channel.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.FlowView {
    /// <summary>
    /// Implemented by elements that want the shared object; they receive it during the tree walk.
    /// </summary>
    public interface IActiveChannelDataObj {
        void BindActiveChannelDataObj(ActiveChannelDataObj chdataObject);
    }

	public class ActiveChannelDataObj : INotifyPropertyChanged {
		/// <summary>
		/// プロパティ変更イベントのハンドラ
		/// </summary>
		private event PropertyChangedEventHandler PropertyChangedEvent;
		
		/// <summary>
		/// 添付プロパティ
		/// </summary>
		public static readonly DependencyProperty ActiveChannelDataProperty =
			DependencyProperty.Register("ActiveChannelData", typeof(ActiveChannelDataObj), typeof(System.Windows.DependencyObject));

		private ChannelDataObj m_objActiveChannelData;

		/// <summary>
		/// Elements are reached only by this walk, so elements added to the tree later need another
		/// SearchBindTarget call; errors are logged and rethrown.
		/// </summary>
		public ActiveChannelDataObj(FrameworkElement startElement)
        {
			try {
				SearchBindTarget(startElement);
			}
			catch (Exception e) {
				LoggingHelper.ErrorLog(e);
				throw e;
			}
		}

		/// <summary>
		/// プロパティ変更イベント
		/// </summary>
		public virtual event PropertyChangedEventHandler PropertyChanged {
			 // Synchronized locks the instance, so concurrent subscribe and unsubscribe calls do
			 // not lose handlers.
			 [MethodImpl(MethodImplOptions.Synchronized)] 
			 add { PropertyChangedEvent += value; }
			 [MethodImpl(MethodImplOptions.Synchronized)] 
			 remove { PropertyChangedEvent -= value; }
		}

		/// <summary>
		/// データオブジェクト
		/// </summary>
		public ChannelDataObj ActiveChannelData {
			get { return m_objActiveChannelData; }
			// The event fires on every assignment, even when the same object or null is assigned
			// again.
			set  { 
				m_objActiveChannelData = value;
				NotifyPropertyChange("ActiveChannelData");
			}
		}

		/// <summary>
		/// IActiveChannelDataObjを実装する子要素にこのオブジェクトをバインドする
		/// </summary>
		/// <param name="startElement"></param>
		public void SearchBindTarget(FrameworkElement startElement) {
			List<FrameworkElement> elements = WPFTreeHelper.EnumElements(startElement, typeof(IActiveChannelDataObj));
            foreach (FrameworkElement element in elements)
            {
				IActiveChannelDataObj ibco = element as IActiveChannelDataObj;
				if (ibco != null) {
                    ibco.BindActiveChannelDataObj(this);
				}
			}
		}

		/// <summary>
		/// ActiveChannelDataを要素にバインドする
		/// </summary>
		/// <param name="fwkElement"></param>
		/// <returns></returns>
		public virtual bool Bind(FrameworkElement fwkElement)
        {
			Binding myBinding = new Binding("ActiveChannelData");
			myBinding.Source = this;
			// With TwoWay, an element that writes its ActiveChannelData property pushes the value
			// back through this setter, which then raises PropertyChanged for the other bindings.
			myBinding.Mode = BindingMode.TwoWay;
			myBinding.NotifyOnTargetUpdated = true;
			fwkElement.SetBinding(ActiveChannelDataProperty, myBinding);
			return true;
		}

		/// <summary>
		/// プロパティ変更イベント
		/// </summary>
		/// <param name="name"></param>
		protected void NotifyPropertyChange(string name)
        {
			// With no subscribers the notification goes nowhere.
			if (PropertyChangedEvent != null)
            {
				PropertyChangedEvent(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
