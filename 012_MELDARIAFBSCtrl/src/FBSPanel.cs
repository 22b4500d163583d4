namespace MELDARIA.FBSCtrl
{
    /// <summary>
    /// Bar of the feedback suppressor view; as the EQ view's bar, its button asks the view to
    /// switch between graph and table.
    /// </summary>
    public class FBSPanel : MELDARIA.EQCtrl.EQPanel
    {
    }
}
