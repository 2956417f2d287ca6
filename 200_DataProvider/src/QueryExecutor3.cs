using System;
namespace DataProvider
{
	internal class QueryExecutor3
	{
		private IScopeContext context;
		private IFactory factory;
		private bool flag;
		public QueryExecutor3(IFactory factory,
			IScopeContext context,
			bool flag)
		{
			this.context = context;
			this.factory = factory;
			this.flag = flag;
		}
		public ResultSet Execute(int count)
		{
			ResultSet result = null;
			Exception error = null;
			// The context must be a statement, or both casts throw.
			IDiagnosticsReporter reporter = QueryExecModel.m((EvdeFenStatement)context);
			try
			{
				reporter.Execute((EvdeFenStatement)context,
					"Executing mocking query.");
				result = factory.CreateScope(context,
					count,
					!flag);
			}
			catch (Exception ex)
			{
				error = ex;
				throw;
			}
			finally
			{
				// Runs on success and failure alike; error stays null on success, and result stays
				// null when creation threw.
				reporter.ReportException(error,
					result);
			}
			return result;
		}
	}
}
