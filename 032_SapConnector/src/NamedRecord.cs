/*
 * RecordBase subclass with three constructors, each forwarding its arguments to a base
 * constructor.
 */
using Microsoft.VisualBasic;
using System.Windows.Forms;
namespace SapConnector
{
	internal class NamedRecord : RecordBase
	{
		/// <summary>
		/// Passes zero as the base's int argument.
		/// </summary>
		public NamedRecord() : base(0)
		{
		}
		public NamedRecord(int d, string e) : base(d, e)
		{
		}
		public NamedRecord(string d) : base(d)
		{
		}
	}
}
