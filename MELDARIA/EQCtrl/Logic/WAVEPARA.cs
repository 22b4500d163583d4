/*
 * Groups a frequency with cached cosine and sine terms at single and double angle.
 */
using System;

namespace MELDARIA.EQCtrl.Logic
{
	internal struct WAVEPARA
	{
		public Double	        dFreq;
		public Double	        coswt;
		public Double           cos2wt;
		public Double	        sinwt;
		public Double           sin2wt;
	}

}
