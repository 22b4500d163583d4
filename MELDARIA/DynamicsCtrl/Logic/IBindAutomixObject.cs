namespace MELDARIA.DynamicsCtrl.Logic
{
    /// <summary>
    /// Contract for views and boxes that attach to one channel's automix object.
    /// </summary>
    public interface IBindAutomixObject
    {
        void BindObject(AutomixObj objAutomix);
    }

    /// <summary>
    /// Contract for views that show the automix objects of every channel (gate, NOM, ducker).
    /// </summary>
    public interface IBindAutomixObjects
    {
        void BindObjects(AutomixObj[] objects);
    }
}
