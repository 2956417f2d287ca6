/*
 * Abstract base for function factories: subclasses supply the four lookup operations, and the base
 * keeps the IResultSource that SetConnection stores and GetConnection returns.
 */
namespace QueryEngine
{
	internal abstract class FunctionResolverBase : ICommandFactory, IOwnedComponent
	{
		protected internal IResultSource Owner;

		public abstract FunctionResult ResolveFunction(AggregateTerm function);

		public abstract FunctionResult FindFunction(string name, int kind, string mode);

		public abstract void AddLocalFunction(FunctionResult function);

		public abstract bool HasResult(TableInfo table, AggregateTerm function);

		public void SetConnection(IResultSource source)
		{
			Owner = source;
		}

		public IResultSource GetConnection()
		{
			IResultSource result = Owner;
			return result;
		}
	}
}
