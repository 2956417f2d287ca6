/*
 * Runs the inherited k with a new BusinessCentralProvider; GetNullValue returns an empty string.
 */
namespace App.Interop
{
	class DefaultTable : thG, IBatchRequest
	{
		public void Execute(IRequestContext context)
		{
			this.k(context, new BusinessCentralProvider());
		}
		public string GetNullValue()
		{
			string r = "";
			return r;
		}
	}
}
