/*
 * Sealed type whose only constructor passes an id and name to IdentifiedBase.
 */
using System.Windows.Forms;
using System.ServiceProcess;

namespace App.Faults
{
	internal sealed class NamedRecord: IdentifiedBase
	{
		public NamedRecord(int id, string name): base(id, name){}
	}
}
