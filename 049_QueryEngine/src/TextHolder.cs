/*
 * Base class with a virtual text getter and setter over one field. Subclasses override the getter
 * to show another field instead.
 */
using System.Xml.Serialization;
using System.Windows.Forms;
namespace QueryEngine
{
	internal class TextHolder
	{
		private string text;

		[System.Runtime.CompilerServices.SpecialName]
		public virtual string Text()
		{
			return this.text;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void Text(string value)
		{
			this.text = value;
		}

		public TextHolder()
		{
		}
	}
}
