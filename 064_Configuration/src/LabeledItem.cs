/*
 * A sealed, internal subclass of PacketException that adds no members of its own.
 */
using System.Data.SqlTypes;
using System.Data.OleDb;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Data.Odbc;
using System.Security.Principal;

namespace Configuration {
	internal sealed class LabeledItem: PacketException {
		/// <summary>
		/// Passes both arguments unchanged to the matching base constructor.
		/// </summary>
		public LabeledItem(int a, string b): base(a, b) {
		}
	}
}
