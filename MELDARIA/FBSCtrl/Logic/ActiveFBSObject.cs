using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.FBSCtrl.Logic
{
    /// <summary>
    /// 현재 처리 중인 FBS Parametric Object 바인딩 클래스
    /// </summary>
    public class ActiveFBSObject : INotifyPropertyChanged
    {
        #region Public Field

        /// <summary>
        /// 프로퍼티 변경 Binding Type
        /// </summary>
        public static readonly DependencyProperty ActivePointProperty =
            DependencyProperty.Register("ActivePoint", typeof(FBSPointObj), typeof(DependencyObject));

        #endregion

        #region Public Event

        /// <summary>
        /// 프로퍼티 변경 이벤트 델리게이트
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Constructor

        /// <summary>
        /// 현재 처리중적인 파라메트릭 포인트 객체 바인딩 생성자
        /// </summary>
        /// <param name="startElement">Framework Element 개체(상위 Element)</param>
        public ActiveFBSObject(FrameworkElement startElement)
        {
            // Elements found under startElement receive this object during construction. Any
            // failure is logged and rethrown, so no object is returned.
            try
            {
                // 해당 객체에 대한 바인딩 처리
                SearchBindTarget(startElement);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 현재 처리중적인 파라메트릭 포인트 객체 바인딩 생성자
        /// </summary>
        public ActiveFBSObject()
        {
        }

        #endregion

        #region Public Method

        /// <summary>
        /// 해당 객체에 대한 바인딩 처리
        /// </summary>
        /// <param name="startElement">Framework Element 개체(상위 Element)</param>
        public void SearchBindTarget(FrameworkElement startElement)
        {
            // Tree 구조의 하위 class enum
            List<FrameworkElement> elements = WPFTreeHelper.EnumElements(startElement, typeof(IActiveFBSObject));
            foreach (FrameworkElement obj in elements)
            {
                IActiveFBSObject target = obj as IActiveFBSObject;
                if (target != null)
                {
                    // Every matching element is bound, not only the first, so all of them share
                    // one active point.
                    target.BindActiveFBSObject(this);
                }
            }
        }

        #endregion

        #region Protected Method

        /// <summary>
        /// 프로퍼티 변경 이벤트 처리
        /// </summary>
        /// <param name="name">프로퍼티 이름</param>
        protected void NotifyPropertyChange(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region Public Property

        /// <summary>
        /// 현재 처리 중인 FBS Parametric Point 객체 프로퍼티
        /// </summary>
        public FBSPointObj ActivePoint
        {
            get
            {
                return m_eqActivePoint;
            }
            set
            {
                // PropertyChanged is raised even when the same point is assigned again.
                m_eqActivePoint = value;
                NotifyPropertyChange("ActivePoint");
            }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// FrameworkElement 바인딩 처리
        /// </summary>
        /// <param name="fwkElement">FrameworkElement 개체(하위 Element)</param>
        public virtual bool Bind(FrameworkElement fwkElement)
        {
            // The binding is two-way, so an element can set ActivePoint and the change reaches
            // every other bound element.
            Binding binding = new Binding("ActivePoint");
            binding.Source = this;
            binding.Mode = BindingMode.TwoWay;
            binding.NotifyOnTargetUpdated = true;

            // fwkElement must not be null; any binding it already had on ActivePointProperty is
            // replaced.
            fwkElement.SetBinding(ActivePointProperty, binding);
            return true;
        }

        #endregion

        #region Private Variable

        /// <summary>
        /// 현재 처리 중인 FBS Parametric Point 객체
        /// </summary>
        private FBSPointObj m_eqActivePoint;

        #endregion
    }

}
