/*
 * Carries six text values describing one item: code, description, category, kind, status and
 * owner. Each has a getter of the same name and no setter is declared, so outside code can only
 * read them. EntryRecord and ItemGroup hold lists of these.
 */
namespace QueryEngine
{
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
			return this.code;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Description()
		{
			return this.description;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Category()
		{
			return this.category;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Kind()
		{
			return this.kind;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Status()
		{
			return this.status;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Owner()
		{
			return this.owner;
		}
	}
}
