/*
 * Contracts that let UI elements receive one audio module object, or several, to bind.
 */
namespace MELDARIA.AudioModuleCtrl.Logic
{
    public interface IBindAudioModuleObject
    {
        void BindObject(AudioModuleObj objAudioModule);
    }

    public interface IBindAudioModuleObjects
    {
        void BindObjects(AudioModuleObj[] objAudioModule);
    }
}
