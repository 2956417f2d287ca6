/*
 * Describes a user-defined function known only by its name. Invoking it returns null, and its
 * expression ignores the arguments, yielding a column named after the function with length 16.
 * Both argument-count bounds return -1, it reports deterministic, and it reports neither aggregate
 * nor built-in.
 */
namespace CosmosDb.Metadata
{
	internal sealed class UserDefinedFunction : ProviderFunction
	{
		private string name;

		public UserDefinedFunction(string name)
		{
			this.name = name;
		}

		public object Invoke(EvaluationContext context, object[] arguments)
		{
			object result = null;
			return result;
		}

		public ScalarExpression CreateExpression(ScalarExpression[] arguments)
		{
			int maxLength = this.GetMaxLength();
			ScalarExpression result = new ColumnExpression(new ColumnInfo(this.GetFunctionName(), maxLength, 0), null);
			return result;
		}

		public string GetFunctionName()
		{
			string functionName = this.name;
			return functionName;
		}

		public int GetMaxLength()
		{
			int maxLength = 16;
			return maxLength;
		}

		public int GetMinArgumentCount()
		{
			int count = -1;
			return count;
		}

		public int GetMaxArgumentCount()
		{
			int count = -1;
			return count;
		}

		public bool IsDeterministic()
		{
			bool deterministic = true;
			return deterministic;
		}

		public bool IsAggregate()
		{
			bool aggregate = false;
			return aggregate;
		}

		public bool IsBuiltIn()
		{
			bool builtIn = false;
			return builtIn;
		}
	}
}
