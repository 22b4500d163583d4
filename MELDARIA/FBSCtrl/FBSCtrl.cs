namespace MELDARIA.FBSCtrl
{
    /// <summary>
    /// Graph of the feedback suppressor points of one channel: the EQ graph of an FBSChnlObj.
    /// </summary>
    public class FBSCtrl : MELDARIA.EQCtrl.EQCtrl
    {
    }
}
