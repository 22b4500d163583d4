/*
 * Keeps the channel that is active in a view and spreads it to the view's elements.
 * SearchBindTarget walks the element tree from a start element and hands itself to each
 * IActiveEQChnlObject found there. Bind ties an element's ActiveEQChnlProperty two-way to
 * ActiveEQChnl, so setting the property here raises PropertyChanged and every bound element takes
 * the new channel, while a change made on one element flows back here and on to the others.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// Holds the channel that is active in a graph view and shares it, like ActiveEQObject does for
    /// the active point, with every element of the view that implements IActiveEQChnlObject.
    /// </summary>
    public class ActiveEQChnlObject : INotifyPropertyChanged
    {
        public static readonly DependencyProperty ActiveEQChnlProperty = DependencyProperty.Register("ActiveEQChnl", typeof(EQChnlObj), typeof(DependencyObject));

        private EQChnlObj m_eqActiveChnl;

        public EQChnlObj ActiveEQChnl
        {
            get { return this.m_eqActiveChnl; }
            set
            {
                // The field is set before the notification so that bindings reading ActiveEQChnl
                // in the handler get the new channel; there is no equality check, so setting the
                // same channel notifies again.
                this.m_eqActiveChnl = value;
                NotifyPropertyChange("ActiveEQChnl");
            }
        }

        public void Detach()
        {
            // Only the field is cleared and no PropertyChanged is raised, so bound elements keep
            // their last channel until ActiveEQChnl is next set.
            this.m_eqActiveChnl = null;
        }

        public void SearchBindTarget(FrameworkElement startElement)
        {
            List<FrameworkElement> lstElement = WPFTreeHelper.EnumElements(startElement, typeof(IActiveEQChnlObject));
            foreach (FrameworkElement element in lstElement)
            {
                IActiveEQChnlObject iActiveEQChnlObject = element as IActiveEQChnlObject;
                if (iActiveEQChnlObject != null)
                {
                    iActiveEQChnlObject.BindActiveEQChnlObject(this);
                }
            }
        }

        public virtual bool Bind(FrameworkElement fwkElement)
        {
            Binding bindActiveChnl = new Binding("ActiveEQChnl");
            bindActiveChnl.Source = this;
            bindActiveChnl.Mode = BindingMode.TwoWay;
            bindActiveChnl.NotifyOnTargetUpdated = true;
            fwkElement.SetBinding(ActiveEQChnlObject.ActiveEQChnlProperty, bindActiveChnl);

            return true;
        }

        protected void NotifyPropertyChange(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
