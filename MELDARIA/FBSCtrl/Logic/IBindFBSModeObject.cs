/*
 * Lets a type be bound to one FBS mode object.
 */
namespace MELDARIA.FBSCtrl.Logic
{
	public interface IBindFBSModeObject
	{
		void BindObject( FBSModeObj objFBSMode );
	}
}
