/*
 * Names thirteen crossover kinds: pass-through, then 6, 12, 18 and 24 variants.
 */
namespace MELDARIA.XoverCtrl
{
	public enum XOVERKIND
    {
        XkThru, 
        Xk6,
		Xk12BS,
		Xk12BW,
		Xk12LR,
		Xk12SQ,
        Xk18BS,
        Xk18BW,
        Xk18SQ,
		Xk24BS,
		Xk24BW,
		Xk24LR,
		Xk24SQ
	}
}
