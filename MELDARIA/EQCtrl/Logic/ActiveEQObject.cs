/*
 * Holds the currently selected EQ point and shares it with WPF elements. The constructor walks the
 * element tree from a start element and hands itself to each element that implements
 * IActiveEQObject. Such an element can then call Bind to tie its ActivePoint dependency property
 * to this object's ActivePoint in two-way mode. Setting ActivePoint raises PropertyChanged so that
 * bound targets refresh, while Detach clears the point without notifying them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Windows.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl.Logic
{
    public class ActiveEQObject : INotifyPropertyChanged
    {
        #region ActivePoint依赖属性
        /// <summary>
        /// DependencyObject is the owner type, so any element can take this property as the target
        /// that Bind sets.
        /// </summary>
        public static readonly DependencyProperty ActivePointProperty = DependencyProperty.Register("ActivePoint", typeof(EQPointObj), typeof(DependencyObject));

        #endregion       

        #region ActiveEQObject构造函数
        public ActiveEQObject(FrameworkElement startElement)
        {
            try
            {
                this.SearchBindTarget(startElement);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // The error is logged and then thrown again, so construction still fails for the
                // caller.
                throw ex;
            }
        }

        public ActiveEQObject()
        {
        }
        #endregion

        #region Public Properties

        // 当前有效的EQ点
        public EQPointObj ActivePoint
        {
            get
            {
                return this.m_eqActivePoint;
            }
            set
            {
                this.m_eqActivePoint = value;
                // The change is raised on every set, even when the new value equals the old one.
                NotifyPropertyChange("ActivePoint");
            }
        }
        #endregion

        #region  Public methods
        /// <summary>
        /// 将对象从绑定元素上脱离出来
        /// </summary>
        public void Detach()
        {
            // 将 active Point 置空
            this.m_eqActivePoint = null;
        }

        /// <summary>
        /// 搜索可以绑定This对象的元素
        /// </summary>
        public void SearchBindTarget(FrameworkElement startElement)
        {
            List<FrameworkElement> lstElement = WPFTreeHelper.EnumElements(startElement, typeof(IActiveEQObject));
            foreach (FrameworkElement element in lstElement)
            {
                IActiveEQObject iActiveEQObject = element as IActiveEQObject;
                // The cast is checked again here, so any listed element that does not implement
                // the interface is skipped.
                if (iActiveEQObject != null)
                {
                    iActiveEQObject.BindActiveEQObject(this);
                }
            }
        }
        #endregion

        #region 数据元素绑定
        /// <summary>
        /// 通知Active Point 属性变化。
        /// </summary>
        /// <param name="name"></param>
        protected void NotifyPropertyChange(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// 将active point属性值绑定到相应的属性值上
        /// </summary>
        public virtual bool Bind(FrameworkElement fwkElement)
        {
            Binding bindActivePoint = new Binding(@"ActivePoint");
            bindActivePoint.Source = this;
            // Two-way mode lets an element that writes the property update ActivePoint here, which
            // in turn notifies the other bound elements.
            bindActivePoint.Mode = BindingMode.TwoWay;
            bindActivePoint.NotifyOnTargetUpdated = true;
            fwkElement.SetBinding(ActiveEQObject.ActivePointProperty, bindActivePoint);

            // The result is true for every call.
            return true;
        }

        public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Private Members
        private EQPointObj m_eqActivePoint;
        #endregion
    }
}
