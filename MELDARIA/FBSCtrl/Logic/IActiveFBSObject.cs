/*
 * Lets a type be bound to an active FBS object.
 */
namespace MELDARIA.FBSCtrl.Logic
{
	public interface IActiveFBSObject
	{
		void BindActiveFBSObject( ActiveFBSObject eqObject );
	}
}
