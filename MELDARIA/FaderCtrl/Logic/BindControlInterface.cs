namespace MELDARIA.FaderCtrl.Logic
{
    /// <summary>
    /// 監控物件介面
    /// </summary>
    public interface IBindFaderObject
    {
        /// <summary>
        /// Implemented by display controls that bind to a single fader object.
        /// </summary>
        void BindObject(FaderObj objFader);
    }

    /// <summary>
    /// 監控物件介面
    /// </summary>
    public interface IBindFaderObjects
    {
        /// <summary>
        /// Implemented by display controls that bind to a set of fader objects at once.
        /// </summary>
        void BindObjects(FaderObj []objects);
    }

    /// <summary>
    /// 監控物件介面
    /// </summary>
    public interface IBindMuteObject
    {
        void BindObject(MuteObj objMute);
    }

    /// <summary>
    /// 監控物件介面
    /// </summary>
    public interface IBindMuteObjects
    {
        /// <summary>
        /// Multi-object variant for mute objects.
        /// </summary>
        void BindObjects(MuteObj[] objects);
    }

    /// <summary>
    /// 監控物件介面
    /// </summary>
    public interface IBindTrimObject
    {
        void BindObject(TrimObj objTrim);
    }

    /// <summary>
    /// 監控物件介面
    /// </summary>
    public interface IBindTrimObjects
    {
        /// <summary>
        /// Receives arrays such as those TrimObjCollection.QueryTrimObj returns, which hold only
        /// enabled objects.
        /// </summary>
        void BindObjects(TrimObj[] objects);
    }

    /// <summary>
    /// 監控物件介面
    /// </summary>
    public interface IBindSubInFaderObject
    {
        void BindObject(SubInFaderObj objFader);
    }

    /// <summary>
    /// 監控物件介面
    /// </summary>
    public interface IBindSubInFaderObjs
    {
        void BindObjects(SubInFaderObj[] objects);
    }
}
