/*
 * Condition node wrapping a comparison whose right side is an ERG built from an ERR value, keeping
 * that value and a flag. Po is always false and PA always true; XS rebuilds it from base.e(), the
 * value, the flag and j().
 */
namespace eg220n
{
	internal sealed class EIV : EIu
	{

		private readonly bool flag;
		private readonly ERR value;

		public EIV(EID expression, ERR value, bool flag, Enc comparison) : base(expression, comparison, (EID)new ERG(value))
		{
			this.value = value;
			this.flag = flag;
		}

		public override bool Po()
		{
			bool result = false;
			return result;
		}

		public override bool PA()
		{
			bool result = true;
			return result;
		}

		public override void PW()
		{
		}

		public override void vn(Enw visitor)
		{
			visitor.vu((EIq)this);
		}

		public ERR e()
		{
			ERR result = this.value;
			return result;
		}

		public bool D()
		{
			bool result = flag;
			return result;
		}

		public override object XS()
		{
			object result = new EIV(base.e(), e(), D(), j());
			return result;
		}
	}
}
