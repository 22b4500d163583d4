using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Linq;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.DataGridSetting
{
    /// <summary>
    /// 모든 콘솔 채널 설정 중에서 한 개의 콘솔의 한 개의 레이어를 선정
    /// </summary>
    /// <remarks>32Channel 32Channel 형식의 콘솔 서피스에서 부여하는 레이어 구분자와 같음.
    /// ComboBox의 ItemsSource를 이 클래스가 생성하는 인스턴스 바인딩하도록 명시</remarks>
    public class AllConsoleChAssignViewModel : LANVEMEXViewModelBase
    {
        #region Private Variables

        /// <summary>
        /// ConsoleChAssignRepository 객체
        /// 핸들러를 통해 전달된 Console ChannelAssign Item.
        /// </summary>
        private readonly ConsoleChAssignRepository _ccaRepository;

        /// <summary>
        /// LayerConsoleChAssignViewModel 객체
        /// </summary>
        private LayerConsoleChAssignViewModel _lccaViewModel;

        /// <summary>
        /// Apply Command 객체
        /// </summary>
        private ICommand applyCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// AllConsoleChAssignViewModel 생성자
        /// </summary>
        public AllConsoleChAssignViewModel(ConsoleChAssignRepository ccaRepository)
        {
            // The rows must exist before the bindings read them, so they are built in the
            // constructor and errors are logged and rethrown.
            try
            {
                // Type : ConsoleChAssignRepository
                // 핸들러를 통해 전달된 Console ChannelAssign Item.
                _ccaRepository = ccaRepository;

                // Console AssignTable 읽어옴.
                //-------------------------------------------------------------------------
                CreateAllConsoleChAssigns();
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// 콘솔 ID를 설정하거나 반환
        /// 창이 처음 열렸을 때 초기값.
        /// </summary>
        public ConsoleIDType SelectedID { get; set; }

        /// <summary>
        /// Fader Layer를 설정하거나 반환
        /// 창이 처음 열렸을 때 초기값.
        /// </summary>
        public FaderLayer SelectedLayer { get; set; }

        #region ObservableCollection

        /// <summary>
        /// 콘솔 ID1의 사용 가능 여부
        /// </summary>
        public bool IsConsoleID1Enable
        {
            get { return DataStatic.IsEnableConsoleID(ConsoleIDType.ID1); }
        }

        /// <summary>
        /// 콘솔 ID2의 사용 가능 여부
        /// </summary>
        public bool IsConsoleID2Enable
        {
            get { return DataStatic.IsEnableConsoleID(ConsoleIDType.ID2); }
        }

        /// <summary>
        /// 콘솔 ID3의 사용 가능 여부
        /// </summary>
        public bool IsConsoleID3Enable
        {
            get { return DataStatic.IsEnableConsoleID(ConsoleIDType.ID3); }
        }

        /// <summary>
        /// 콘솔 ID4의 사용 가능 여부
        /// </summary>
        public bool IsConsoleID4Enable
        {
            get { return DataStatic.IsEnableConsoleID(ConsoleIDType.ID4); }
        }

        /// <summary>
        /// '적용' 단추의 이벤팅 처리가능 여부
        /// </summary>
        public bool IsAllModelEnable
        {
            get
            {
                // Apply is allowed only when every row across all consoles and layers has an empty
                // Error; an empty collection allows it.
                foreach (ConsoleChAssignViewModel _consoleChAssignViewModel in AllConsoleChAssigns)
                {
                    if (string.IsNullOrEmpty(_consoleChAssignViewModel.Error) == false)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// ConsoleChAssignViewModel Instance List가 원소인 ObservableCollection Type -> AllConsoleChAssigns
        /// </summary>
        public ObservableCollection<ConsoleChAssignViewModel> AllConsoleChAssigns { get; private set; }

        /// <summary>
        /// Apply Button과 연동함.
        /// Apply Button의 Event
        /// </summary>
        public ICommand Apply
        {
            get
            {
                if (applyCommand == null)
                {
                    // Created lazily once; the command subscribes to this view model's
                    // PropertyChanged so that CanExecute is re-evaluated on every change.
                    applyCommand = new ApplyCommand(this);
                }
                return applyCommand;
            }
        }

        #endregion

        #endregion Public Properties
        
        #region Private Methods

        /// <summary>
        /// Channel 또는 LMPos가 변경되었을 때 모든 ConsoleChAssignViewModel의 속성 변경을 알림
        /// </summary>
        /// <param name="sender">발생된 Event의 Source</param>
        /// <param name="e">Event로 전달되는 인자</param>
        private void OnConsoleChAssignViewModel_ChannelLMPosPropertyChanged(object sender, EventArgs e)
        {
            try
            {
                // 리스트Collection의 개별 인수 속성값을 외부에서 갱신해줘야 함.
                foreach (ConsoleChAssignViewModel _consoleChAssignViewModel in AllConsoleChAssigns)
                {
                    // Every row is refreshed, not only the sender, because a changed channel or
                    // LMPos can clear or create duplicate errors in other rows.
                    _consoleChAssignViewModel.OnChannelPropertyChanged();
                    _consoleChAssignViewModel.OnLMPosPropertyChanged();
                }

                // Raising this notification is what makes ApplyCommand raise CanExecuteChanged and
                // update the Apply button.
                OnPropertyChanged("IsAllModelEnable");
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Repository로부터 모든 ConsoleChAssignViewModel을 생성
        /// </summary>
        private void CreateAllConsoleChAssigns()
        {
            List<ConsoleChAssignViewModel> consoleChAssigns = (from cca
                                                                    in _ccaRepository.GetConsoleChAssignDataModels()
                                                               select new ConsoleChAssignViewModel(cca, this._ccaRepository)).ToList();

            foreach (ConsoleChAssignViewModel _consoleChAssignViewModel in consoleChAssigns)
            {
                // Both events share one handler, because a change to either can affect validation
                // across all rows.
                _consoleChAssignViewModel.ChannelPropertyChanged +=
                    OnConsoleChAssignViewModel_ChannelLMPosPropertyChanged;

                _consoleChAssignViewModel.LMPosPropertyChanged +=
                    OnConsoleChAssignViewModel_ChannelLMPosPropertyChanged;
            }

            AllConsoleChAssigns = new ObservableCollection<ConsoleChAssignViewModel>(consoleChAssigns);
        }

        #endregion Private Methods

        #region Public Methods
        
        /// <summary>
        /// 콘솔 ID와 Fader Layer가 결정되서 AllChannelAssignItem이 주어지면
        /// 이로부터 LayerConsoleChAssignViewModel 객체 생성
        /// </summary>
        /// <returns>
        /// LayerConsoleChAssignViewModel
        /// </returns>
        public LayerConsoleChAssignViewModel GetLayerConsoleChAssignViewModel(ConsoleIDType nConsoleID, FaderLayer nLayer)
        {
            // Only one layer view model is kept at a time; the previous one is disposed before a
            // new one is built.
            if (_lccaViewModel != null)
            {
                _lccaViewModel.Dispose();
                _lccaViewModel = null;
            }

            _lccaViewModel = new LayerConsoleChAssignViewModel(
            nConsoleID, 
            nLayer,
            new List<ConsoleChAssignViewModel>(AllConsoleChAssigns));

            return _lccaViewModel;
        }

        #endregion Public Methods

        #region Disposing

        /// <summary>
        /// 상속시 Dispose 호출시 구현되며, 이를 상속받는 객체는 이를 override
        /// </summary>
        protected override void OnDispose()
        {
            // Rows are disposed before the collection is cleared; the row event subscriptions are
            // not removed here.
            foreach (ConsoleChAssignViewModel _consoleChAssignViewModel in AllConsoleChAssigns)
            {
                _consoleChAssignViewModel.Dispose();
            }

            AllConsoleChAssigns.Clear();
        }

        #endregion

        #region Command

        /// <summary>
        /// ICommand 인터페이스 추가하여 Command Button(Apply Button) 바인딩가능성 부여
        /// </summary>
        private class ApplyCommand : ICommand
        {
            /// <summary>
            /// AllConsoleChAssignViewModel 객체
            /// </summary>
            private AllConsoleChAssignViewModel _viewModel;

            /// <summary>
            /// ApplyCommand 생성자
            /// </summary>
            /// <param name="viewModel"></param>
            public ApplyCommand(AllConsoleChAssignViewModel viewModel)
            {
                _viewModel = viewModel;
                _viewModel.PropertyChanged += ViewModel_Changed;
            }

            /// <summary>
            /// Apply Button의 실행 가능여부를 설정하고 나타내는 값
            /// </summary>
            /// <param name="parameter">Command 인자</param>
            /// <returns>결과</returns>
            public bool CanExecute(object parameter)
            {
                return _viewModel.IsAllModelEnable;
            }

            /// <summary>
            /// CanExecute에 의한 Button 상태 변화 Event 
            /// </summary>
            public event EventHandler CanExecuteChanged;

            /// <summary>
            /// AllConsoleChAssignViewModel의 Property가 변경되었을 때 Button의 상태가 갱신되도록 하기 위해
            /// 외부 Event를 호출하도록 함
            /// </summary>
            /// <param name="sender">Event를 발생시킨 Instance</param>
            /// <param name="e">Event에 전달하는 인수</param>
            private void ViewModel_Changed(object sender, EventArgs e)
            {
                OnCanExecuteChanged();
            }

            /// <summary>
            /// 실제로 Command를 구현
            /// </summary>
            /// <param name="parameter">Command 인자</param>
            public void Execute(object parameter)
            {
                // Writes every row through the shared repository, not only the layer currently
                // shown.
                _viewModel._ccaRepository.Apply();
            }

            /// <summary>
            /// CanExecuteChanged를 호출하는 함수
            /// </summary>
            private void OnCanExecuteChanged()
            {
                // Notify of event to external targets.
                if (CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, EventArgs.Empty);
                }
            }
        }
        #endregion Command
    }
}
