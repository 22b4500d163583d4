/*
 * Declares the callbacks through which UI parts are handed a matrix collection, a selector
 * collection or a single selector object.
 */
namespace MELDARIA.MatrixCtrl.Logic
{
    public interface IBindMatrixObjects
    {
        void BindObjects(MatrixObjCollection objects);
    }

    public interface IBindSelectorObject
    {
        void BindObject(SelectorObj objSelector);
    }

    public interface IBindSelectorObjects
    {
        void BindObjects(SelectorObjCollection objects);
    }
}
