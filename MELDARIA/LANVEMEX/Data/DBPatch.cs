using System.Data.Common;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Enum order sets the stored integer value; inserting a member shifts all later ones.
    /// </summary>
    public enum BUS_Pattern
    {
        Normal,         //一般
        PFToCobaraSel,  //PF選入Cobra
        AFToCobaraSel,  //AF選入Cobra
        ToCobaraMatrix, //Cobra Matrix loop back
    }

    /// <summary>
    /// Values follow declaration order starting at zero; keep order stable.
    /// </summary>
    public enum AI_Pattern
    {
        Normal,         //一般
        ToExtIn,        //External IN 傳至AI
        ToCobaraSel,    //AI選入COBRA
    }

    /// <summary>
    /// Normal is zero, ToSubInMix one, ToOutputMatrix two.
    /// </summary>
    public enum CI_Pattern
    {
        Normal,         //一般
        ToSubInMix,     //COBRA to SubInMix
        ToOutputMatrix, //COBRA to MATRIX
    }
}
