/*
 * Base for the rules: it holds each rule's code and resolver. Process calls Apply only when the
 * subclass's IsApplicable accepts the spec.
 */
namespace QueryEngine
{
	internal abstract class RuleBase
	{
		protected internal readonly RuleCode Code;
		protected internal readonly IQueryResolver Options;
		protected internal abstract void Apply(ColumnSpec spec);
		protected internal abstract bool IsApplicable(ColumnSpec spec);
		protected internal RuleBase(RuleCode code, IQueryResolver options)
		{
			this.Code = code;
			this.Options = options;
		}

		public void Process(ColumnSpec spec)
		{
			if (!this.IsApplicable(spec))
			{
				return;
			}
			this.Apply(spec);
		}

		/// <summary>
		/// Shape check used by many rules. It returns false when the spec has no columns or no
		/// table. For example, zero columns with a table present gives false.
		/// </summary>
		protected internal static bool HasValidShape(ColumnSpec spec)
		{
			bool result = true;
			bool result2;
			if (spec.GetColumns().GetCount() == 0)
			{
				result = false;
			}
			if (spec.GetTable() == null)
			{
				result = false;
			}
			result2 = result;
			return result2;
		}

		public RuleCode GetCode()
		{
			RuleCode result = this.Code;
			return result;
		}
	}
}
