/*
 * Abstract base for function resolvers: derived classes supply function resolution, lookup,
 * registration and resolvability checks, while this class only stores the data source passed to
 * SetContext and returns it from GetContext.
 */
namespace DataProviderSettings
{
	internal abstract class SqlTranslatorBase : ITypeResolver, IScopeHolder
	{
		protected internal IDataSource Context;
		public abstract IFormatProvider2 ResolveFunction(FunctionCall call);
		public abstract IFormatProvider2 FindFunction(string name, int mode, string scope);
		public abstract void RegisterUserFunction(IFormatProvider2 function);
		public abstract bool CanResolve(ClientInfo table, FunctionCall call);
		public void SetContext(IDataSource source)
		{
			Context = source;
		}
		public IDataSource GetContext()
		{
			IDataSource current = Context;
			return current;
		}
	}
}
