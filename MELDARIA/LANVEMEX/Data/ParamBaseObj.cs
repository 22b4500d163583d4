using System;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 파라미터 데이터 오브젝트에 대한 클래스 정의 부분<br/>
    /// System.ComponentModel.INotifyPropertyChanged, System.IDisposable 클래스 인터페이스 상속
    /// </summary>
    public abstract class ParamBaseObj : INotifyPropertyChanged, IDisposable
    {
        #region 파라미터 객체 생성자 정의(Constructor)

        /// <summary>
        /// 파라미터 데이터 오브젝트 구조체
        /// </summary>
        /// <param name="nUnitID">LANVEMEX 유닛 ID</param>
        /// <param name="nRID">해당 유닛 데이터 베이스에서 사용되는 Row ID(자동으로 지정됨)</param>
        protected ParamBaseObj(UnitIDType nUnitID, int nRID)
        {
            // UnitID and RID must be set first, because GetChArea and GetChannel read the row
            // through GetInt32Value, which needs both. GetTableName and GetBoxType are called here
            // before any derived constructor has run, so overrides must not rely on fields set
            // there.
            try
            {
                //유닛 ID와 Row ID를 구조체에 저장
                UnitID = nUnitID;
                RID = nRID;

                //지정된 유닛에 해당하는 채널 정보 파라미터 정보를 읽어옴
                m_nChArea = this.GetChArea();
                m_nChannel = this.GetChannel();
                // GetBoxType runs after m_nChArea and m_nChannel are filled, so an override may
                // use them.
                m_nBoxNo = GetBoxType();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #endregion


        #region 파라미터 객체 정리용 소멸자 정의(Finalizer & Destructor)

        /// <summary>
        /// Dispose only sets the flag, so the finalizer releases nothing.
        /// </summary>
        ~ParamBaseObj()
        {
            Dispose();
        }

        /// <summary>
        /// 채널 정보 파라미터 객체 정리용 함수
        /// </summary>
        public void Dispose()
        {
            // Repeated calls have no further effect.
            if (!m_bDisposed)
            {
                m_bDisposed = true;
            }
        }

        #endregion


        #region 파라미터 객체에서 사용하는 주요 변수들...

        /// <summary>
        /// UNIT ID
        /// </summary>
        public UnitIDType UnitID
        {
            get;
            private set;
        }

        /// <summary>
        /// Row ID
        /// </summary>
        public int RID
        {
            get;
            private set;
        }

        #endregion


        #region 파라미터 객체에서 사용하는 주요 속성들...

        /// <summary>
        /// 채널 구분 정보(입력 or 출력)
        /// </summary>
        public virtual CHAREA ChArea
        {
            get
            {
                // Read once in the constructor. Later changes to CHAREA or CH in the database do
                // not show here.
                return m_nChArea;
            }
        }

        /// <summary>
        /// 채널번호
        /// </summary>
        public virtual int Channel
        {
            get
            {
                return m_nChannel;
            }
        }

        /// <summary>
        /// 박스 정보(1 ~ 5...)
        /// </summary>
        public BOXTYPE BoxType
        {
            get
            {
                return m_nBoxNo;
            }
        }

        /// <summary>
        /// 5자 명칭 정보를 가져옴
        /// </summary>
        public NameBaseObj NameObj
        {
            get
            {
                // Looked up on every access and not cached.
                return DataStatic.GetDB(this.UnitID).GetNameObj(ChannelAreaInfo.GetChannelAreaInfo(ChArea, Channel));
            }
        }

        /// <summary>
        /// Stereo 사용 유무 정보
        /// </summary>
        public bool IsStereo
        {
            get
            {
                // Asks the configuration on every access, using the channel area and number cached
                // at construction.
                return IsUsingStereo();
            }
        }

        #endregion


        #region 파라미터 객체에서 정의하는 이벤트 핸들러 정의 부분

        /// <summary>
        /// DataDisposed 이벤트 핸들러
        /// </summary>
        public event EventHandler DataDisposed
        {
            #region DataDisposed 이벤트 핸들러 추가(Event Subscription)

            // Synchronized locks on this instance while a handler is added or removed.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                mEvent_DataDisposed += value;
            }

            #endregion


            #region DataDisposed 이벤트 핸들러 제거(Event Unsubscription)

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                mEvent_DataDisposed -= value;
            }

            #endregion
        }

        /// <summary>
        /// PropertyChanged 이벤트 핸들러
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            #region PropertyChanged 이벤트 핸들러 추가(Event Subscription)

            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                mEvent_PropertyChanged += value;
            }

            #endregion


            #region PropertyChanged 이벤트 핸들러 제거(Event Unsubscription)

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                mEvent_PropertyChanged -= value;
            }

            #endregion
        }

        #endregion


        #region 이벤트 핸들러 추가/제거 내부 헬퍼 함수 정의 부분

        /// <summary>
        /// 데이터 삭제 알림 이벤트 핸들러
        /// </summary>
        /// <param name="sender">이벤트 발생 객체</param>
        /// <param name="e">이벤트 상세 객체</param>
        protected void ProcessDataDisposed(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            try
            {
                //Row ID 정보 확인
                int nRID = Convert.ToInt32(e.Row["RID"]);

                //Row ID가 지정된 파라미터 정보에 해당하는지 확인
                if (RID == nRID)
                {
                    OnDataDisposed(e);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// DataDisposed 이벤트 핸들러 호출 함수
        /// </summary>
        /// <param name="e">이벤트 상세 객체</param>
        protected virtual void OnDataDisposed(EventArgs e)
        {
            mEvent_DataDisposed?.Invoke(this, e);
        }

        #endregion


        #region 채널 정보 파라미터 데이터 읽기/쓰기 도우미 함수 정의 부분

        /// <summary>
        /// int32 형태의 파라미터 설정 정보를 읽어 옴
        /// </summary>
        /// <param name="sParam">파라미터 명칭</param>
        /// <param name="nDefaultValue">기본값</param>
        /// <returns>설정된값</returns>
        protected virtual int GetInt32Value(string sParam, int nDefaultValue)
        {
            return DataParam.GetDB(this.UnitID).GetInt32Value(this.GetTableName(), sParam, nDefaultValue, RID);
        }

        /// <summary>
        /// int32 형태의 파라미터 설정 정보를 기록함 - 현재 지정된 Grouping No를 사용함
        /// </summary>
        /// <param name="sParam">Parameter name</param>
        /// <param name="nValue">Setup value</param>
        protected virtual void SetInt32Value(string sParam, int nValue)
        {
            // The grouping number is read from the database on every call, so a write follows the
            // group as it is now.
            SetInt32Value(sParam, nValue, GetGroupingNo());
        }

        /// <summary>
        /// int32 형태의 파라미터 설정 정보를 기록함 - Grouping No가 지정되면 해당 그룹 정보에 대해서만 설정함
        /// </summary>
        /// <param name="sParam">Parameter name</param>
        /// <param name="nValue">Setup value</param>
        /// <param name="nGroupingNo">Grouping number</param>
        protected virtual void SetInt32Value(string sParam, int nValue, int nGroupingNo)
        {
            //Grouping number가 없는 경우...
            if (nGroupingNo == 0)
            {
                // With no group, this row is written by RID first. The stereo partner is then
                // found through GetWhereObj with only CH replaced.
                DataParam.GetDB(this.UnitID).SetInt32Value(this.GetTableName(), sParam, nValue, RID, true);

                //Stereo 설정인 경우... 페어가 되는 채널에 대해서도 정보를 설정함
                if (this.IsStereo == true)
                {
                    //구분 정보 확인
                    Dictionary<string, object> dic = this.GetWhereObj();
                    // If the WHERE object has no CH key, the partner row is not written.
                    if (dic.ContainsKey("CH"))
                    {
                        // Odd channels pair with the next one and even channels with the previous
                        // one, e.g. 3 to 4 and 4 to 3.
                        if ((Channel & 1) == 1)
                        {
                            dic["CH"] = Channel + 1;
                        }
                        else
                        {
                            dic["CH"] = Channel - 1;
                        }

                        //현재 채널이 홀수이면... 다음 채널(까운번호 + 1)정보에 대해서 입력함...
                        //짝수이면.... 이전 채널(까운번호 - 1)정보에 대해서 입력함...
                        DataParam.GetDB(this.UnitID).SetInt32Value(GetTableName(), sParam, nValue, dic, true);
                    }
                }
            }
            else
            {
                // With a group, every row in the same CHAREA with this GROUPINGNO is written, this
                // row included. No separate stereo write is made.
                Dictionary<string, object> dicWhereObj = new Dictionary<string, object>();
                dicWhereObj["CHAREA"] = ChArea;
                dicWhereObj["GROUPINGNO"] = nGroupingNo;

                DataParam.GetDB(this.UnitID).SetInt32Value(this.GetTableName(), sParam, nValue, dicWhereObj, true);
            }
        }

        /// <summary>
        /// Int32형 변수 다중 입력
        /// </summary>
        /// <param name="dicParam">System.Collection.Generic.Dictionary<string, Object> 형태의 파라미터 입력용 변수 정보</param>
        protected virtual void SetInt32Values(Dictionary<string, object> dicParam)
        {
            //Grouping number가 없는 경우...
            int nGroupingNo = GetGroupingNo();
            // Same rule as SetInt32Value: no group writes this row plus the stereo partner, while
            // a group writes all its members.
            if(nGroupingNo == 0)
            {
                DataParam.GetDB(this.UnitID).SetInt32Values(GetTableName(), dicParam, RID, true);

                //Stereo 설정인 경우... 페어가 되는 채널에 대해서도 정보를 설정함
                if (this.IsStereo == true)
                {
                    //구분 정보 확인
                    Dictionary<string, object> dic = this.GetWhereObj();
                    if (dic.ContainsKey("CH"))
                    {
                        if ((Channel & 1) == 1)
                        {
                            dic["CH"] = Channel + 1;
                        }
                        else
                        {
                            dic["CH"] = Channel - 1;
                        }

                        //현재 채널이 홀수이면... 다음 채널(까운번호 + 1)정보에 대해서 입력함...
                        //짝수이면.... 이전 채널(까운번호 - 1)정보에 대해서 입력함...
                        DataParam.GetDB(this.UnitID).SetInt32Values(GetTableName(), dicParam, dic, true);
                    }
                }
            }
            else
            {
                Dictionary<string, object> dicWhereObj = new Dictionary<string, object>();
                dicWhereObj["CHAREA"] = ChArea;
                dicWhereObj["GROUPINGNO"] = nGroupingNo;

                DataParam.GetDB(this.UnitID).SetInt32Values(GetTableName(), dicParam, dicWhereObj, true);
            }
        }

        /// <summary>
        /// 채널 영역 정보 리턴
        /// </summary>
        /// <returns>채널 영역</returns>
        protected virtual CHAREA GetChArea()
        {
            // A missing value yields 0, which is cast to CHAREA as it stands.
            return (CHAREA)GetInt32Value("CHAREA", 0);
        }

        /// <summary>
        /// 채널 번호 정보를 리턴함
        /// </summary>
        /// <returns>채널 번호</returns>
        protected virtual int GetChannel()
        {
            return GetInt32Value("CH", 0);
        }

        /// <summary>
        /// 지정된 그룹 번호 반환
        /// </summary>
        /// <returns>그룹 번호</returns>
        public virtual int GetGroupingNo()
        {
            return GetInt32Value("GROUPINGNO", 0);
        }

        /// <summary>
        /// 지정된 채널 영역/번호에 대해서 지정된 그룹 번호를 설정함
        /// </summary>
        /// <param name="nGroupingNo">그룹 번호</param>
        public virtual void SetGroupingNo(int nGroupingNo)
        {
            // Passes 0 explicitly so only this row and its stereo partner get the new number. The
            // current group's number would instead write it to every row of the old group.
            SetInt32Value("GROUPINGNO", nGroupingNo, 0);
        }

        /// <summary>
        /// 지정된 채널이 Stereo 사용 중인지 여부...
        /// </summary>
        /// <returns>Stereo 사용 여부</returns>
        public virtual bool IsUsingStereo()
        {
            return DataConfig.GetDB(UnitID).IsUsingStereo(m_nChArea, m_nChannel);
        }

        #endregion


        #region 파라미터 객체 메시지 트리거용 멤버 함수 정의 부분

        /// <summary>
        /// PropertyChanged 이벤트를 트리거 함
        /// </summary>
        /// <param name="sPropertyName">처리할 프로퍼티 이름</param>
        public void NotifyPropertyChange(string sPropertyName)
        {
            // ?.Invoke reads the delegate once, so a handler removed meanwhile does not cause a
            // null call.
            mEvent_PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(sPropertyName));
        }

        /// <summary>
        /// 데이터 베이스 엔티티를 가져옴
        /// </summary>
        /// <returns>DBEntity</returns>
        public DBEntity GetDBEntity()
        {
            return DataParam.GetDB(UnitID).GetDBEntity(GetTableName(), this.RID);
        }

        #endregion


        #region 파라미터 객체 필수 멤버 함수정의

        /// <summary>
        /// 각 리스트에서 사용하는 테이블 명칭 정보를 가져옴
        /// </summary>
        /// <returns>테이블 명칭</returns>
        protected abstract string GetTableName();

        /// <summary>
        /// 데이터 변경 알림 함수 - Client에서 정의함
        /// </summary>
        /// <param name="state">변경 상태 정보</param>
        public abstract void OnNotifyDataChanged(object state);

        /// <summary>
        /// WHERE 절에서 사용될 Objects 정보
        /// </summary>
        /// <returns>WHERE 절 조건 정보</returns>
        public abstract Dictionary<string, object> GetWhereObj();

        /// <summary>
        /// 지정된 채널 번호에 대한 Box 타입을 반환
        /// </summary>
        /// <returns>BOXTYPE</returns>
        protected abstract BOXTYPE GetBoxType();

        #endregion

        #region 파라미터 객체 멤버 변수 정의 부분

        private EventHandler mEvent_DataDisposed = null;
        protected CHAREA m_nChArea;
        protected int m_nChannel;
        protected BOXTYPE m_nBoxNo;
        protected bool m_bIsUsingStereo = false;
        private PropertyChangedEventHandler mEvent_PropertyChanged = null;
        private bool m_bDisposed = false;

        #endregion
    }
}
