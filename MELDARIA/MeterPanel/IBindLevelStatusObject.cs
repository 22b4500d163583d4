using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.MeterPanel
{
    /// <summary>
    /// Interface for enable bind level status object value for control
    /// </summary>
    public interface IBindLevelStatusObject
    {
        /// <summary>
        /// Bind the level status object value
        /// </summary>
        /// <param name="objLevelStatus">The level meter object</param>
        void BindObject(LevelStatusObj objLevelStatus);
    }

    /// <summary>
    /// Interface for enable bind level status stereo object value for control
    /// </summary>
    public interface IBindLevelStatusStereoObject
    {
        /// <summary>
        /// Bind the level status object value for stereo audio type
        /// </summary>
        /// <param name="objLevelStatusL">The level meter left object</param>
        /// <param name="objLevelStatusR">The level meter right object</param>
        void BindObject(LevelStatusObj objLevelStatusL, LevelStatusObj objLevelStatusR);
    }
}
