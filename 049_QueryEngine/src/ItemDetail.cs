namespace QueryEngine
{
	/// <summary>
	/// Read-only view of six strings; no constructor or setter assigns them here, so every getter
	/// returns null unless the fields are filled elsewhere.
	/// </summary>
	internal class ItemDetail
	{
		private string code;
		private string description;
		private string category;
		private string kind;
		private string status;
		private string owner;

		[System.Runtime.CompilerServices.SpecialName]
		public string Code()
		{
			string result = this.code;
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Description()
		{
			string result = this.description;
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Category()
		{
			string result = this.category;
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Kind()
		{
			string result = this.kind;
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Status()
		{
			string result = this.status;
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Owner()
		{
			string result = this.owner;
			return result;
		}
	}
}
