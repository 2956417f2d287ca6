/*
 * Defines a sealed record type whose constructor passes its id and name to RecordBase.
 */
using System.Windows.Forms;
using System.Drawing.Printing;

namespace Records
{
	internal sealed class NamedRecord : RecordBase
	{
		public NamedRecord(int id, string name) : base(id, name)
		{
		}
	}
}
