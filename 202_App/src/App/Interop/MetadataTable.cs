namespace App.Interop
{
	class MetadataTable : thm, IBatchRequest
	{
		public void Execute(IRequestContext context)
		{
			this.B(context, new BusinessCentralProvider());
		}
		public string GetNullValue()
		{
			string r = "";
			return r;
		}
	}
}
