using rsbip150F;

namespace App.Items
{
	/// <summary>
	/// Creates the query builder used for the service.
	/// </summary>
	internal sealed class QueryBuilderFactory : Le
  {
		// handles all our queries related to outbound service communications
    public override so CreateQueryBuilder()
    {
      so builder = 
        new QueryBuilderAdapter();

      return builder;
    }
  }
}
