/*
 * Holds five public double coefficients, which start at, and Reset restores to, a0 of one and the
 * rest zero.
 */
namespace MELDARIA.EQCtrl.Logic {
    public class COEF {
        public double a0;
        public double a1;
        public double a2;
        public double b1;
        public double b2;
        
        public COEF() {
            Reset();
        }

        public void Reset() {
            a0 = 1;
            a1 = a2 = b1 = b2 = 0;
        }
    }
}
