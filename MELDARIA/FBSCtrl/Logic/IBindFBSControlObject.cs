/*
 * Lets a type be bound to one FBS control object.
 */
namespace MELDARIA.FBSCtrl.Logic
{
	public interface IBindFBSControlObject
	{
		void BindObject( FBSControlObj objFBSControl );
	}
}
