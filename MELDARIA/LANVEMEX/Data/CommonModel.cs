/*
 * Declares three enums of value keys: security targets for unit-level items and 32 presets, a
 * three-way parameter comparison result, and kinds of single setting values.
 */
namespace MELDARIA.LANVEMEX.Data
{
    public enum SecurityTarget
    {
        UnitConfig, Name, ChangeSafe, Store,
        /// <summary>
        /// The four entries above take 0 to 3, so Preset1 is 4 and PresetN is N + 3, ending at 35.
        /// </summary>
        Preset1, Preset2, Preset3, Preset4, Preset5,
        Preset6, Preset7, Preset8, Preset9, Preset10,
        Preset11, Preset12, Preset13, Preset14, Preset15,
        Preset16, Preset17, Preset18, Preset19, Preset20,
        Preset21, Preset22, Preset23, Preset24, Preset25,
        Preset26, Preset27, Preset28, Preset29, Preset30,
        Preset31, Preset32,
    }

    /// <summary>
    /// パラメータの同一性を判定
    /// </summary>
    public enum ParamIdentify
    {
        Same,
        DiffSafeArea,
        DiffUnsafeArea,
    }

    public enum SingleValueType
    {
        CobraBundleMulti,//カンマで分割した複数のバンドル値。
        CobraBundleUni,//1の固定値のバンドル値。
        CobraConductorPriorityID1,
        CobraConductorPriorityID2,
        CobraConductorPriorityID3,
        CobraConductorPriorityID4,
        AuxTcpPortNo,
    }
}
