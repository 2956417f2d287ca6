/*
 * An SVh sink that always installs a WS as l before the base setup runs, and whose cQ passes only
 * f to it, leaving out the base step that hands R to sI.
 */
namespace rxo220u
{
	internal class SVM : SVh
	{
		public SVM(cef context) : base(context)
		{
		}
		public override void Jg(cef context)
		{
			this.l = new WS(context);
			base.Jg(context);
		}
		public override void cQ()
		{
			this.l.R(this.f);
		}
	}
}
