/*
 * Extends the SELECT-style query with a target table and a target parameter. M() builds a plain
 * ERm from this query's current columns, clauses, lists, parameters and context, leaving out the
 * target table and parameter. Cloning copies the base state and then clones the target table and
 * the parameter.
 */
using System.Data.Common;

namespace eg220n
{
	internal class ERu : ERm
	{
		public ERu(cIP context)
		  : base(context)
		{
		}

		public ERu(ERZ targetTable, EqJ targetParameter, EIT<EIJ> columnList, EIq extraCondition, EIq whereCondition, EIT<ERw> sortList, EIT<EID> groupList, bool groupOption, EIT<ERZ> tableList, EIT<EqJ> parameters, bool selectOption, EID firstValue, EID secondValue, bool option, cIP context)
		  : base(columnList, extraCondition, whereCondition, sortList, groupList, groupOption, tableList, parameters, selectOption, firstValue, secondValue, option, context)
		{
			table = targetTable;
			parameter = targetParameter;
		}

		public string V()
		{
			string result;
			if (parameter != null)
			{
				// Returns null without a target parameter; otherwise it returns the text from the
				// parameter's Pl().i called with a null string.
				result = parameter.Pl().i((string)null);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public EqJ R()
		{
			EqJ result = parameter;
			return result;
		}

		public ERZ Y()
		{
			ERZ result = table;
			return result;
		}

		public ERm M()
		{
			ERm result = new ERm(Xz(), i(), Pk(), Pv(), Ph(), Pb(), p(), ((EnZ)this).c(), PX(), N(), B(), O(), ((EnZ)this).p());
			return result;
		}

		public override object XS()
		{
			ERu eru = new ERu(null);
			eru.vI(this);
			return eru;
		}

		protected override void vI(EnZ eval)
		{
			base.vI(eval);
			ERu eru = (ERu)eval;
			table = ((eru.table == null) ? null : ((ERZ)eru.table.XS()));
			parameter = ((eru.parameter == null) ? null : ((EqJ)eru.parameter.XS()));
		}

		private ERZ table;

		private EqJ parameter;
	}
}
