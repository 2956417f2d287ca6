/*
 * A NOT expression node that holds an operator descriptor, an optional join descriptor and a
 * forced flag. It maps a value through rJ using the context that Ko stores.
 */
namespace rfo230H
{
	internal class AQL : APo, AMW, Asg, Asf, AsW, Asc
	{
		private bool forced;
		private IQg operatorInfo;
		private IWn joinInfo;
		private AQu context;

		public AQL(IQg operatorInfo, Asf operand, IWn joinInfo, bool forced) : base("NOT", operand)
		{
			this.forced = forced;
			KX(operatorInfo);
			this.operatorInfo = operatorInfo;
			this.joinInfo = joinInfo;
		}

		public IWn og()
		{
			return joinInfo;
		}

		public IQn oP()
		{
			return operatorInfo;
		}

		public override void Ko(AQu context)
		{
			base.Ko(context);
			this.context = context;
			Asf operand = p();
			if (operand != null)
			{
				Ki(operand.Us());
			}
		}

		/// <summary>
		/// A value for which rP holds gives AMx.F. Otherwise a value that compares equal to AMx.r
		/// gives AMx.o, and any other value gives AMx.r. The comparison uses the context saved by
		/// Ko, so Ko has to run before this.
		/// </summary>
		protected override Asc rJ(Asc value)
		{
			if (value.rP())
			{
				return AMx.F;
			}
			return value.Pd(AMx.r, context) == 0 ? AMx.o : AMx.r;
		}

		public override bool ro()
		{
			return true;
		}

		public override bool ry()
		{
			// The forced flag makes ry true even when the base reports false, and F in AQV skips
			// filters for which ry holds.
			return base.ry() || forced;
		}

		public override bool rw()
		{
			return joinInfo != null || base.rw();
		}

		public override string rE()
		{
			return joinInfo == null ? null : joinInfo.x() == null ? null : joinInfo.x().a();
		}

		protected override Asc rc(Asc value)
		{
			return rJ(value);
		}
	}
}
