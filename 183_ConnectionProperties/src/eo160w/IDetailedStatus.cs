/*
 * Extends IStatus with a getter that returns a dhZ details object.
 */
namespace eo160w
{
	internal interface IDetailedStatus : IStatus
	{
		dhZ GetDetails();
	}
}
