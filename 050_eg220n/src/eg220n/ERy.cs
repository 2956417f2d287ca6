/*
 * Represents a column whose value source is an ERG-wrapped query, which Pm returns. Equals(string)
 * and Po are always false. PT reports the flag, which defaults to true when a name is given and
 * false for the nameless constructor.
 */
namespace eg220n
{
	internal sealed class ERy : EIJ, EnX
	{
		public ERy(ERG source) : base(null, null)
		{
			this.source = source;
			flag = false;
		}

		public ERy(string name, bool flag, ERG source) : base(name, name)
		{
			this.source = source;
			this.flag = flag;
		}

		public ERy(string name, ERG source) : this(name, true, source)
		{
		}

		public override EID Pm()
		{
			EID result = this.source;
			return result;
		}

		public override object XS()
		{
			ERy ery = new ERy(V(), this.flag, this.source);
			ery.vJ(this);
			return ery;
		}

		public override bool Equals(string tk)
		{
			bool result = false;
			return result;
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

		public override bool PT()
		{
			bool result = flag;
			return result;
		}

		private readonly ERG source;

		private readonly bool flag;
	}
}
