/*
 * Declares a one-method contract through which implementers receive a MatrixObj.
 */
namespace MELDARIA.MatrixCtrl.Logic
{
    public interface IBindMatrixObject
    {
        void BindObject(MatrixObj objMatrix);
    }
}
