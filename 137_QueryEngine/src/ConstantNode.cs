/*
 * Wraps a fixed MarkerStyle value as an expression node. Evaluate converts the raw value to the
 * type ResolveType settles on, and that type is cached after the first call.
 */
namespace QueryEngine
{
	internal sealed class ConstantNode : GBW
	{
		public ConstantNode(MarkerStyle p)
		{
			this.value = p;
		}

		public override object Evaluate(ParameterSet conn, DataReader row)
		{
			// A null value and a value of DataKind.Null both evaluate to null without resolving a
			// type.
			if (this.value == null)
			{
				return null;
			}
			DataKind kind = this.value.GetValueType();
			if (kind == DataKind.Null)
			{
				return null;
			}
			ValueContext context = this.ResolveType(conn);
			IValueConverter2 valueConverter;
			// String values go through one FunctionHelpers converter, which is created on first
			// use and kept for later rows; all other kinds use the converter from conn.Jf().
			if (kind == DataKind.String)
			{
				if (this.converter == null)
				{
					this.converter = new FunctionHelpers();
				}
				valueConverter = this.converter;
			}
			else
			{
				valueConverter = conn.Jf();
			}
			return valueConverter.Convert(this.value.GetRaw(), context.eqf, context.m, null);
		}

		public override ValueContext ResolveType(ParameterSet conn)
		{
			if (this.resultType == null)
			{
				// A context carried by the value wins; otherwise one is built from the value's
				// kind code.
				if (this.value.GetContext() != null)
				{
					this.resultType = this.value.GetContext();
				}
				else
				{
					int num = this.value.GetKind();
					int[] array = MetaHelper.x(conn.Jc(), num, null, null, null, false);
					this.resultType = new ValueContext(num, array[0], array[1], array[2]);
				}
			}
			return this.resultType;
		}

		public override bool IsDeterministic()
		{
			return true;
		}

		public static ConstantNode Instance = new ConstantNode(MarkerStyle.GetTrue());

		private readonly MarkerStyle value;

		private ValueContext resultType;

		private IValueConverter2 converter;
	}
}
