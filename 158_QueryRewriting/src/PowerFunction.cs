using System.Resources;

namespace QueryRewriting
{
	/// <summary>
	/// POWER evaluates through its base and converts the result to the type of its first argument.
	/// A null base result stays null.
	/// </summary>
	internal sealed class PowerFunction : Qcw
	{
		public PowerFunction(RoutineReference routine, ValueList<ColumnSource> arguments) : base(routine, "POWER", arguments)
		{
		}

		public override object Evaluate(IMetadataSource2 source, DataReaderWrapper reader)
		{
			object obj = base.Evaluate(source, reader);
			object result;
			if (obj == null)
			{
				result = null;
			}
			else
			{
				ResolvedInfo info = this.GetResultType(source);
				// The conversion uses the type's code and B value, with null as the fallback.
				result = source.nI().Ka(obj, info.w, info.B, (object)null);
			}
			return result;
		}

		public override ResolvedInfo GetResultType(IMetadataSource2 source)
		{
			if (this.resultType == null)
			{
				// The type is taken from the node returned by N(0), and only when r() is positive.
				// With no arguments, or a null type, InvalidExpression is thrown and nothing is
				// cached.
				int num = this.r();
				if (num > 0)
				{
					this.resultType = this.N(0).GetResultType(source);
				}
				if (this.resultType == null)
				{
					throw CacheErrorFactory.W(ErrorCode.InvalidExpression, "Invalid {0} expression.", new object[]
					{
						"POWER"
					});
				}
			}
			return this.resultType;
		}

		private ResolvedInfo resultType;
	}
}
