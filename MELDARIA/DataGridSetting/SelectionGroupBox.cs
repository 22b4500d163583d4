using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MELDARIA.WPFHelper;
using System;

namespace MELDARIA.DataGridSetting
{
    /// <summary>
    /// SelectionGroupBox에서 SelectedData를 제어하기 위한 Control
    /// </summary>
    public class SelectionGroupBox : GroupBox
    {
        #region DependencyProperty

        /// <summary>
        /// SelectedData 속성
        /// </summary>
        public static readonly DependencyProperty SelectedDataProperty
            = DependencyProperty.Register(
                "SelectedData",
                typeof(Nullable<int>),
                typeof(SelectionGroupBox),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,     // {Binding, Mode = TwoWay}를 명시적으로 지정할 필요가 없음.
                    new PropertyChangedCallback(OnSelectedDataChanged))
                );

        #endregion

        #region RoutedEvent
        /// <summary>
        /// SelectedData 이벤트 처리를 등록
        /// </summary>
        public static readonly RoutedEvent SelectedDataChangedEvent =
            EventManager.RegisterRoutedEvent(
                "SelectedDataChanged",                          // RoutedEvent 이름
                RoutingStrategy.Direct,                         // 라우팅 전략
                typeof(EventHandler<SelectionChangedEventArgs>),// 핸들러의 형식
                typeof(SelectionGroupBox));                     // 이벤트가 정의된 소유자의 형식
        #endregion

        #region Private Events
        /// <summary>
        /// SelectionGroupBox에서 Radio Button에 대한 Mouse Left Button의 Up 이벤트를 전달
        /// </summary>
        internal event MouseButtonEventHandler RadioButtonMouseUp;

        /// <summary>
        /// SelectionGroupBox에서 Radio Button의 Click 이벤트를 전달
        /// </summary>
        internal event RoutedEventHandler RadioButtonClick;
        #endregion

        #region Public Constructors

        /// <summary>
        /// SelectionGroupBox 생성자
        /// </summary>
        public SelectionGroupBox()
        {
            // Click is a bubbling routed event, so one handler on the box catches clicks from
            // every radio button inside it.
            try
            {
                this.MouseLeftButtonUp += new MouseButtonEventHandler(SelectionGroupBox_MouseLeftButtonUp);
                this.AddHandler(Button.ClickEvent, new RoutedEventHandler(SelectionGroupBox_RadioButtonClick));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // "throw ex" resets the stack trace; the logged exception keeps the original one.
                throw ex;
            }
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// SeletedData를 얻거나 설정
        /// </summary>
        public Nullable<int> SelectedData
        {
            get
            {
                return (Nullable<int>)GetValue(SelectedDataProperty);
            }
            set
            {
                SetValue(SelectedDataProperty, value);
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// SelectedData의 DependencyProperty가 변경되었을 때의 처리
        /// </summary>
        /// <param name="d">DependencyProperty가 포함되어 있는 DependencyObject(==this)</param>
        /// <param name="e">DependencyPropertyChangedEventArgs 오브젝트일 인자</param>
        private static void OnSelectedDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion Private Methods

        #region SelectionGroupBox's Event
        /// <summary>
        /// SelectedData가 변경될 때 발생
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> SelectedDataChanged
        {
            // The routed event is only registered and exposed here; nothing in this class raises
            // it, so SelectedDataChanged handlers are not called by this control.
            add { AddHandler(SelectedDataChangedEvent, value); } // SelectedDataChanged+=
            remove { RemoveHandler(SelectedDataChangedEvent, value); } // SelectedDataChanged-=
        }

        #endregion

        #region SelectionGroupBox Event Handler

        /// <summary>
        /// SelectionGroupBox의 Mouse Up Event Raise
        /// </summary>
        /// <param name="sender"> 이벤트 </param>
        /// <param name="e"> 이벤트 인자 </param>
        void SelectionGroupBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                OnRadioButtonMouseUp(e);
            }
            catch(Exception ex)
            {
                // Exceptions from subscribers are logged and swallowed so that a failing handler
                // cannot break mouse input on the box.
                LoggingHelper.ErrorLog(ex);
            }
         }

        /// <summary>
        /// SelectionGroupBox의 Click Event Raise
        /// </summary>
        /// <param name="sender"> 이벤트 </param>
        /// <param name="e"> 이벤트 인자 </param>
        void SelectionGroupBox_RadioButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                OnRadioButtonClick(e);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion SelectionGroupBox Event Handler

        #region Protected Methods

        /// <summary>
        /// RadioButtonMouseUp이벤트 e를 발생
        /// </summary>
        /// <param name="e">RadioButtonMouseUpevent 객체</param>
        internal void OnRadioButtonMouseUp(MouseButtonEventArgs e)
        {
            try
            {
                // Copying the delegate to a local before the null check guards against a
                // subscriber being removed between the check and the call.
                MouseButtonEventHandler handler = RadioButtonMouseUp;// Note--->Event핸들러 이벤트 호출
                if (handler != null)handler(this, e);                // 발생한 이벤트의 source는 this, 인자는 e.
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// RadioButtonClicked 이벤트 e를 발생
        /// </summary>
        /// <param name="e">RadioButtonClicked event 객체</param>
        internal void OnRadioButtonClick(RoutedEventArgs e)
        {
            try
            {
                RoutedEventHandler handler = RadioButtonClick;  // Note--->Event핸들러 이벤트 호출
                if (handler != null) handler(this, e);          // 발생한 이벤트의 source는 this, 생성된 이벤트가 Clicked이므로, 인자는 e.
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion
    }
}
