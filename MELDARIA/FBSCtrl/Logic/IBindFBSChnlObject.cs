/*
 * Lets a type be bound to one FBS channel object.
 */
namespace MELDARIA.FBSCtrl.Logic
{
	public interface IBindFBSChnlObject
	{
		void BindObject( FBSChnlObj objFBSChnl );
	}
}
