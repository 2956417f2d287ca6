/*
 * Sealed RecordBase subtype that only passes its text and options to the base constructor.
 */
namespace App.FileWriting
{
	internal sealed class RecordEntry : RecordBase
	{
		public RecordEntry(string text, IndexOptions options) : base(text, options)
		{
		}
	}
}
