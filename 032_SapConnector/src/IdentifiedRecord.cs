/*
 * Thin RecordBase subclass whose single constructor passes an int and a string to the base.
 */
using Microsoft.VisualBasic;
using System.Windows.Forms;
namespace SapConnector
{
	internal class IdentifiedRecord : RecordBase
	{
		
		public IdentifiedRecord(int d, string e) : base(d, e)
		{
		}
	}
}
