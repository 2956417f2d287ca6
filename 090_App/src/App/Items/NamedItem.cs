/*
 * Declares a sealed item type that adds no members of its own to ItemBase.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace App.Items
{
	internal sealed class NamedItem : ItemBase
	{
		/// <summary>
		/// Passes id and name unchanged to the ItemBase constructor.
		/// </summary>
		public NamedItem(int id, string name) : base(id, name)
		{
		}
	}
}
