/*
 * Maps a BGY column to the Bda at the same position in a parallel array, found through its index
 * in sourceColumns. An unknown column gives null.
 */
using System;

namespace dto220g
{
	internal sealed class BvY : Hf
	{
		private Bda[] columns;
		private BGq<BGY> sourceColumns;
		public BvY(BGq<BGY> columns, Bda[] dsColumns)
		{
			sourceColumns = columns;
			this.columns = dsColumns;
		}

		public override Bda dK(BPC dbMetaData, BGY column)
		{
			int columnIndex = sourceColumns.IndexOf(column);
			if (columnIndex > -1)
			{
				return columns[columnIndex];
			}
			else
			{
				return null;
			}
		}
	}
}
