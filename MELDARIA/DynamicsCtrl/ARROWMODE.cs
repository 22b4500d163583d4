/*
 * Two arrow directions: horizontal is 0, vertical is 1.
 */
namespace MELDARIA.DynamicsCtrl
{
    /// <summary>
    /// 箭頭方向
    /// </summary>
    public enum ARROWMODE
    {
        HORIZONTAL = 0,
        VERTICAL = 1,
    }
}
