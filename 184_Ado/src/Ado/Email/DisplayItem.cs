/*
 * Produces an item's text by handing the item and its ordinal to an ItemRenderer on each ToString
 * call.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Ado.Email
{
	internal class DisplayItem : ItemBase
	{
		/// <summary>
		/// Defaults to 1 and is passed to the renderer.
		/// </summary>
		internal int Ordinal = 1;
		
		internal DisplayItem()
		{
			
		}

		public override string ToString()
		{
			ItemRenderer renderer = new ItemRenderer(this, Ordinal);
			string r = renderer.ToString();
			return r;
		}
	}
}
