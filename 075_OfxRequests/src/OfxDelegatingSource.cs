/*
 * Passes item listing and resolution straight to one OfxDateFilter held by the instance and
 * returns its results unchanged.
 */
namespace OfxRequests
{
	/// <summary>
	/// ODBCFileServiceSystem.
	/// </summary>
	class OfxDelegatingSource: DataSourceBase
	{
		private OfxDateFilter fileStreamSystem = new OfxDateFilter();

		public override ItemSequence<string> GetItems()
		{
			ItemSequence<string> schemaHandles = fileStreamSystem.GetParameterNames();

			return schemaHandles;
		}

		public override string Resolve(string strIn, ProviderOptions cd)
		{
			string strFile = fileStreamSystem.BuildWhereParameter(strIn, cd);

			return strFile;
		}
	}
}
