/*
 * Lets a type be bound to an active FBS channel object.
 */
namespace MELDARIA.FBSCtrl.Logic
{
	public interface IActiveFBSChnlObject
	{
		void BindActiveFBSChnlObject( ActiveFBSChnlObject eqChnlObject );
	}
}
