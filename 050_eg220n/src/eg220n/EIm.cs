/*
 * Leaf condition holding an ERR value; it is never constant, folds to EqD.w(), is visited as an
 * EIq, and XS copies it sharing the same value.
 */
namespace eg220n
{
	internal sealed class EIm : EIq
	{

		private readonly ERR value;

		public EIm(ERR value) : base()
		{
			this.value = value;
		}

		public override void vn(Enw visitor)
		{
			visitor.vu((EIq)this);
		}

		public override bool Po()
		{
			bool result = false;
			return result;
		}

		public override EqD Pl()
		{
			EqD result = EqD.w();
			return result;
		}

		public override bool PA()
		{
			bool result = false;
			return result;
		}

		public override void PW()
		{
		}

		public ERR g()
		{
			ERR result = this.value;
			return result;
		}

		public override object XS()
		{
			object result = new EIm(g());
			return result;
		}
	}
}
