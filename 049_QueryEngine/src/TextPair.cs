/*
 * Stores two strings fixed at construction and shows the second one as its text.
 */
namespace QueryEngine
{
	internal class TextPair : TextHolder
	{
		private string first;
		private string second;

		[System.Runtime.CompilerServices.SpecialName]
		public string First()
		{
			return this.first;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Second()
		{
			return this.second;
		}

		public TextPair(string first, string second) : base()
		{
			this.first = first;
			this.second = second;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override string Text()
		{
			return this.second;
		}
	}
}
