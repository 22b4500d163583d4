using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// メーターパネルのアクティブ切替
    /// </summary>
    public interface IActivateMeterPanel
    {
        /// <summary>アクティブパネルの変更</summary>
        void ChangeActivePanel(LevelAreaInfo lai);

        /// <summary>アクティブなレベルエリア</summary>
        LevelAreaInfo ActiveLAI { get; set; }
    }

    /// <summary>
    /// パネルのアクティブ切替
    /// </summary>
    public interface IActivatePanel
    {
        /// <summary>アクティブパネルの変更</summary>
        void ChangeActivePanel(ChannelAreaInfo cai);

        /// <summary>アクティブなチャンネルエリア</summary>
        ChannelAreaInfo ActiveCAI { get; set; }
    }

    /// <summary>
    /// スロットの実装・解放
    /// </summary>
    public interface IAudioModule
    {
        /// <summary>スロット実装</summary>
        void NewSlot(PhysicalNo nPhysicalNo, LANVEMEXCard dcInfo);

        /// <summary>スロット解放</summary>
        void FreeSlot(PhysicalNo nPhysicalNo);
    }

    /// <summary>
    /// コンソール単位の動的ステータス
    /// </summary>
    public interface IConsoleDynamicStatus
    {
        /// <summary>ステータスデータのリセット</summary>
        void ResetStatusData(ConsoleIDType nConsoleID);
    }

    /// <summary>
    /// コンソールの設定
    /// </summary>
    public interface IConsoleSetup
    {
        /// <summary>指定コンソールの削除</summary>
        void DeleteConsole(ConsoleIDType nConsoleID);

        /// <summary>コンソールの削除</summary>
        void DeleteConsole();
    }

    /// <summary>
    /// フィルタの生成・変更
    /// </summary>
    public interface IDBFilter
    {
        /// <summary>フィルタ生成</summary>
        void NewFilter(int nChannel, BOXTYPE nBoxType, int nElementNum);

        /// <summary>フィルタ変更</summary>
        void ChangeFilter(int nChannel, BOXTYPE nBoxType, int nOldFilterNum, int nNewFilterNum);
    }

    /// <summary>
    /// 動的ステータス
    /// </summary>
    public interface IDynamicStatus
    {
        /// <summary>ステータスデータのリセット</summary>
        void ResetStatusData();
    }

    /// <summary>
    /// 常駐データ
    /// </summary>
    public interface IPermanent
    {
        /// <summary>初期化</summary>
        void Initialize();
    }

    /// <summary>
    /// ChangeSafe 対応
    /// </summary>
    public interface IRequireChangeSafe
    {
        /// <summary>データ変更通知</summary>
        bool OnDataChanged(int nRID);

        /// <summary>編集中かどうか</summary>
        bool IsEditing();

        /// <summary>編集中の範囲が安全でないかどうか</summary>
        bool IsDBEditingUnsafeArea(int nNewPresetNo);

        /// <summary>編集フラグのクリア</summary>
        void ClearEditFlag();

        /// <summary>ChangeSafe 範囲の RID を取得</summary>
        int[] GetRIDAtChangeSafeArea(Dictionary<ChangeSafeGroup, bool> dicCSP);
    }

    /// <summary>
    /// チャンネル情報変更通知
    /// </summary>
    public interface IRequireChannelInfoChanged
    {
        /// <summary>チャンネル情報変更</summary>
        void ChannelInfoChanged();
    }

    /// <summary>
    /// コンソール単位の初期化
    /// </summary>
    public interface IRequireConsoleInitialize
    {
        /// <summary>初期化</summary>
        void Initialize(ConsoleIDType nConsoleID);
    }

    /// <summary>
    /// データ変換
    /// </summary>
    public interface IRequireConvert
    {
        /// <summary>変換実行</summary>
        void DoConvert();
    }

    /// <summary>
    /// ファイル入出力
    /// </summary>
    public interface IRequireFileIO
    {
        /// <summary>読み込み</summary>
        void Load(SQLiteCommand cmdFile, uint nFileVersion);

        /// <summary>保存</summary>
        void Save(DbCommand cmdFile, uint nFileVersion);
    }

    /// <summary>
    /// 解放
    /// </summary>
    public interface IRequireFree
    {
        /// <summary>解放</summary>
        void Free(CHAREA nChArea, int nChannel, BOXTYPE nBoxType);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public interface IRequireInitialize
    {
        /// <summary>初期化</summary>
        void Initialize();
    }

    /// <summary>
    /// 更新日時付き初期化
    /// </summary>
    public interface IRequireInitialize2
    {
        /// <summary>初期化</summary>
        void Initialize(DateTime dtUpdate);
    }

    /// <summary>
    /// 初期化（4）
    /// </summary>
    public interface IRequireInitialize4
    {
        /// <summary>初期化</summary>
        void Initialize4();
    }

    /// <summary>
    /// 初期化（6）
    /// </summary>
    public interface IRequireInitialize6
    {
        /// <summary>初期化</summary>
        void Initialize6();
    }

    /// <summary>
    /// チャンネル単位の生成・解放
    /// </summary>
    public interface IRequireNewFree
    {
        /// <summary>生成</summary>
        void New(int nChannel);

        /// <summary>解放</summary>
        void Free(int nChannel);
    }

    /// <summary>
    /// Xover の生成
    /// </summary>
    public interface IRequireNewXover
    {
        /// <summary>生成</summary>
        void New(XoverCombination xc);
    }

    /// <summary>
    /// 並べ替え
    /// </summary>
    public interface IRequireSort
    {
        /// <summary>並べ替え</summary>
        void Sort(int nChannel);
    }

    /// <summary>
    /// タイムスタンプ更新通知
    /// </summary>
    public interface IRequireTimeStampUpdated
    {
        /// <summary>タイムスタンプ更新</summary>
        void TimeStampUpdated(DateTime dtUpdate);
    }

    /// <summary>
    /// SQL 行更新の有効・無効
    /// </summary>
    public interface ISQLRowUpdate
    {
        /// <summary>更新有効</summary>
        void EnableUpdate(UnitIDType nUnitID);

        /// <summary>更新無効</summary>
        void DisableUpdate();
    }

    /// <summary>
    /// アクティブ表現の設定
    /// </summary>
    public interface ISetActiveExpression
    {
        /// <summary>アクティブ表現の設定</summary>
        void SetActiveExpression(bool bActive);
    }

    /// <summary>
    /// グルーピング対応
    /// </summary>
    public interface ISupportGrouping
    {
        /// <summary>新しいグルーピング番号の取得</summary>
        int GetNewGroupingNo(CHAREA nChArea);

        /// <summary>グルーピング番号一覧の取得</summary>
        List<int> GetGroupingNoList(CHAREA nChArea);

        /// <summary>グルーピングの参照値取得</summary>
        Dictionary<string, object> GetGroupingReference(CHAREA nChArea, int nGroupingNo);

        /// <summary>グルーピングの調整値設定</summary>
        void SetGroupingAdjust(CHAREA nChArea, int nGroupingNo, Dictionary<string, object> dicNewParam);
    }

    /// <summary>
    /// ユニット共通データ
    /// </summary>
    public interface IUnitGlobalData
    {
        /// <summary>設定の複製</summary>
        void CloneSetup(UnitIDType nRefUnitID);

        /// <summary>同じ共通データを持つかどうか</summary>
        bool HasSameUnitGlobalData(UnitIDType nRefUnitID);

        /// <summary>共通パラメータの列挙</summary>
        IEnumerable<string> CommonParamEnumeration();
    }
}
