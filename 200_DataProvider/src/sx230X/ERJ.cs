/*
 * Adds an intoTable and an intoClause to an ERF query. lG returns an ERJ whose Sy first copies the
 * ERF parts, then deep-copies these two fields through their own lG.
 */
namespace sx230X
{
	internal class ERJ : ERF
	{
		private ERR intoTable;

		private Epl intoClause;

		public ERJ(IU context) : base(context)
		{
		}

		public ERJ(ERR intoTable, Epl intoClause, EIZ<EvW> columns, Eva having, Eva where, EIZ<ERT> orderBy, EIZ<EvT> groupBy, bool groupByOption, EIZ<ERR> tables, EIZ<Epl> parameters, bool distinct, EvT first, EvT second, bool flag, IU context) : base(columns, having, where, orderBy, groupBy, groupByOption, tables, parameters, distinct, first, second, flag, context)
		{
			this.intoTable = intoTable;
			this.intoClause = intoClause;
		}

		public Epl v()
		{
			return this.intoClause;
		}

		public ERR g()
		{
			return this.intoTable;
		}

		public override object lG()
		{
			// Built as an ERJ so that this class's Sy runs and its cast to ERJ succeeds.
			ERJ copy = new ERJ(null);
			copy.Sy(this);
			return copy;
		}

		protected override void Sy(EII other)
		{
			base.Sy(other);
			ERJ source = (ERJ)other;
			this.intoTable = ((source.intoTable == null) ? null : ((ERR)source.intoTable.lG()));
			this.intoClause = ((source.intoClause == null) ? null : ((Epl)source.intoClause.lG()));
		}
	}
}
