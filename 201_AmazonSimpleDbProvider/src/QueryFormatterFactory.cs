namespace AmazonSimpleDbProvider
{
	internal sealed class QueryFormatterFactory : FormatterFactoryBase
	{
		/// <summary>
		/// Returns the meta data handler object used to help discover the
		/// procedures and refine based on the inputs.
		/// </summary>
		/// <returns>Meta Data handler object.</returns>
		public override IQueryFormatter CreateFormatter()
		{
			// Each call returns a new proxy, so no formatter state is shared between calls.
			IQueryFormatter _lGr = new QueryFormatterProxy();

			return _lGr;
		}
	}
}
