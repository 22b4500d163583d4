/*
 * Interfaces for elements that accept channel data from a parent, plus a helper that pushes one
 * ChannelDataObj down a WPF element subtree.
 */
using System.Collections.Generic;
using System.Windows;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.FlowView {
	public interface IBindChannelDataObjects {
		void BindObjects(ChannelDataObj[] objects);
	}

	/// <summary>
	/// 親からChannelDataObjectをアサインする
	/// </summary>
	public interface IBindChannelDataObject {
		void BindObject(ChannelDataObj objChannelData);
	}

	/// <summary>
	/// IBindChannelDataObjectを実装する子要素にChannelDataObjをバインドする
	/// </summary>
	public class BindChannelDataObject {
		/// <summary>
		/// Searches from startElement for each element implementing IBindChannelDataObject and
		/// passes each the same object; the as-cast check skips any result that does not implement
		/// it.
		/// </summary>
		public static void Bind(ChannelDataObj objChannelData, FrameworkElement startElement) {
			List<FrameworkElement> elements = WPFTreeHelper.EnumElements(startElement, typeof(IBindChannelDataObject));
            foreach (FrameworkElement element in elements)
            {
				IBindChannelDataObject ibco = element as IBindChannelDataObject;
				if (ibco != null) {
					ibco.BindObject(objChannelData);
                }
            }
        }
	}
}
