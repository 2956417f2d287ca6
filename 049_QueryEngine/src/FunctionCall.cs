/*
 * Pairs a function description with its argument values so the pair can act as a value source.
 * GetValue clones it by copying each argument through its own GetValue into a new array, while
 * keeping the same function object.
 */
namespace QueryEngine
{
	internal sealed class FunctionCall : IValueSource
	{
		public FunctionCall(FunctionInfo function, ColumnMeta[] arguments)
		{
			this.function = function;
			this.arguments = arguments;
		}

		public FunctionInfo GetFunction()
		{
			FunctionInfo result = this.function;
			return result;
		}

		public ColumnMeta[] GetArguments()
		{
			ColumnMeta[] result = this.arguments;
			return result;
		}

		public object GetValue()
		{
			ColumnMeta[] copy = new ColumnMeta[this.arguments.Length];
			int num = 0;
			while (num < copy.Length)
			{
				copy[num] = (ColumnMeta)this.arguments[num].GetValue();
				num++;
			}
			object result = new FunctionCall(this.function, copy);
			return result;
		}

		private FunctionInfo function;

		private ColumnMeta[] arguments;
	}
}
