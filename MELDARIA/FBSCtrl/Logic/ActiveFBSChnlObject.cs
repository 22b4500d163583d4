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
    /// 현재 처리 중인 FBS CH 객체 바인딩 클래스
    /// </summary>
    public class ActiveFBSChnlObject : INotifyPropertyChanged
    {
        #region Public Constructor

        /// <summary>
        /// 현재 처리 중적인 FBS CH 객체 바인딩 생성자
        /// </summary>
        public ActiveFBSChnlObject()
        {
        }

        #endregion

        #region Public Field

        /// <summary>
        /// 프로퍼티 변경 Binding Type
        /// </summary>
        public static readonly DependencyProperty ActiveFBSChnlProperty =
            DependencyProperty.Register("ActiveFBSChnl", typeof(FBSChnlObj), typeof(DependencyObject));

        #endregion

        #region Public Event

        /// <summary>
        /// 프로퍼티 변경 이벤트 델리게이트
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;
        
        #endregion

        #region Public Property

        /// <summary>
        /// 현재 처리중적인 FBS CH 객체 프로퍼티
        /// </summary>
        public FBSChnlObj ActiveFBSChnl
        {
            get
            {
                return m_eqActiveFBSChnl;
            }
            set
            {
                // PropertyChanged is raised even when the same object is assigned again, so bound
                // targets refresh on every assignment.
                m_eqActiveFBSChnl = value;
                NotifyPropertyChange("ActiveFBSChnl");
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
            // The binding is two-way, so an element can write a new channel back into
            // ActiveFBSChnl, which then notifies every other bound element.
            Binding binding = new Binding("ActiveFBSChnl");
            binding.Source = this;
            binding.Mode = BindingMode.TwoWay;
            binding.NotifyOnTargetUpdated = true;

            // fwkElement must not be null; any binding it already had on ActiveFBSChnlProperty is
            // replaced.
            fwkElement.SetBinding(ActiveFBSChnlProperty, binding);
            return true;
        }

        /// <summary>
        /// 해당 객체에 대한 바인딩 처리
        /// </summary>
        /// <param name="startElement">Framework Element 개체(상위 Element)</param>
        public void SearchBindTarget(FrameworkElement startElement)
        {
            // Tree 구조의 하위 class enum
            List<FrameworkElement> elements = WPFTreeHelper.EnumElements(startElement, typeof(IActiveFBSChnlObject));
            // Unlike BindFBSChnlObject.Bind, every matching element receives this object, so all
            // of them share one active channel.
            foreach (FrameworkElement obj in elements)
            {
                IActiveFBSChnlObject target = obj as IActiveFBSChnlObject;
                if (target != null)
                {
                    target.BindActiveFBSChnlObject(this);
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

        #region Private Variable

        /// <summary>
        /// 현재 처리 중인 FBS CH 객체
        /// </summary>
        private FBSChnlObj m_eqActiveFBSChnl;

        #endregion
    }

}
