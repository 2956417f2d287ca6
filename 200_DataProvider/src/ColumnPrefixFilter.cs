/*
 * Removes from the result every row whose GetPassword() value starts with any configured prefix,
 * and writes the remaining rows to args.updatedRows. Until SetPrefixes supplies a non-null array,
 * Process returns without touching the event arguments.
 */
using System;
using DataProvider;

namespace DataProvider {
internal class ColumnPrefixFilter : IErrorReporter
{
	private string[] prefixes;

	public ColumnPrefixFilter()
	{
		prefixes = null;
	}

	public void SetPrefixes(string[] values)
	{
		prefixes = values;
	}

	public void Process(ResultEventArgs2 args)
	{
		if (prefixes == null)
		{
			return;
		}

		RecordList2<ConnectionSettings5> kept = new RecordList2<ConnectionSettings5>();
		// The field is copied to a local, so one array is used for the whole pass even if
		// SetPrefixes assigns a new one partway through.
		string[] currentPrefixes = prefixes;

		ConnectionSettings5[] rows = args.rows;
		for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++)
		{
			ConnectionSettings5 column = rows[rowIndex];
			bool matched = false;

			for (int prefixIndex = 0; prefixIndex < currentPrefixes.Length; prefixIndex++)
			{
				string prefix = currentPrefixes[prefixIndex];
				if (column.GetPassword().StartsWith(prefix))
				{
					matched = true;
					break;
				}
			}

			if (!matched)
			{
				kept.Add(column);
			}
		}

		args.updatedRows = kept.ToTypedArray(typeof(ConnectionSettings5));
	}
}

}
