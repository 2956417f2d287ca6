/*
 * Server whose start runs the expiry check first, so an expired build throws before any daemon
 * starts.
 */
namespace djo160V
{
	internal sealed class QPn : QPO
	{
		public QPn()
		{
		}
		
		public override void Sf()
		{
			QPP.G();
			base.cxt = true;
			base.Sf();
		}
	}
}
