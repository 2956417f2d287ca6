/*
 * Runs the inherited n with a new BusinessCentralProvider; GetNullValue returns an empty string.
 */
namespace App.Interop
{
	class PlainTable : thk, IBatchRequest
	{
		public void Execute(IRequestContext context)
		{
			this.n(context, new BusinessCentralProvider());
		}
		public string GetNullValue()
		{
			string r = "";
			return r;
		}
	}
}
