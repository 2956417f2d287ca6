/*
 * Holds one tracked batch statement's executor position and its table, which may be null.
 */
namespace QueryEngine
{
	internal sealed class BatchEntry
	{
		public readonly int Position;

		public readonly TableInfo Command;

		internal BatchEntry(int position, TableInfo command)
		{
			Position = position;
			Command = command;
		}
	}
}
