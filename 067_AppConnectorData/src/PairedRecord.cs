/*
 * Defines a sealed RecordBase subtype that passes its number and text unchanged to the base
 * constructor and adds no members of its own.
 */
namespace App.Connector.Data
{
	internal sealed class PairedRecord : RecordBase
	{
		public PairedRecord(int number, string text) : base(number, text)
		{
		}
	}
}
