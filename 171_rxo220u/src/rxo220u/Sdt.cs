/*
 * Runs BravaNia.K with an Sdh provider when HQ is called.
 */
namespace rxo220u
{
	internal class Sdt : BravaNia, fV
	{
		public override void HQ(cef context)
		{
			this.K(context, new Sdh());
		}
	}
}
