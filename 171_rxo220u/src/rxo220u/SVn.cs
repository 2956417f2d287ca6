namespace rxo220u
{
	internal class SVn : SVh
	{
		public SVn(cef context) : base(context)
		{
		}
		public override void Jg(cef context)
		{
			this.l = new WA(context);
			base.Jg(context);
		}
		public override void cQ()
		{
			this.l.R(this.f);
		}
	}
}
