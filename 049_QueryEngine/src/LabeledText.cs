/*
 * Wraps one string given at construction and returns it as its text.
 */
namespace QueryEngine
{
	internal class LabeledText : TextHolder
	{
		private string text;

		[System.Runtime.CompilerServices.SpecialName]
		public override string Text()
		{
			return this.text;
		}

		public LabeledText(string text) : base()
		{
			this.text = text;
		}
	}
}
