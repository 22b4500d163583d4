/*
 * Holds one parsed TDS header line's title and its value as text, double and integer.
 */
namespace MELDARIA.EQCtrl.Logic
{
    public struct TDSTEXT
    {
        public string sTitle;
        public string sContents;
        public double dContents;
        public int nContents;
    }
}
