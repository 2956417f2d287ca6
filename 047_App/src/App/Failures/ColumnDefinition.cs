/*
 * Describes one output column by index, derived name and an adjustable integer position. Index 0
 * is special-cased with the name "RowId" and its own starting position, and every other index
 * takes its name from RangeHelpers.GetColumnName.
 */
using System;

namespace App.Failures
{
    sealed class ColumnDefinition
    {
        public readonly string ColumnName;

        public readonly int Index = 0;

        private int position = 0;

        public ColumnDefinition(int index)
        {
            if (index == 0)
            {
                ColumnName = "RowId";
                position = 11;
            }
            else
            {
                ColumnName = RangeHelpers.GetColumnName(index);
                position = 16;
            }

            Index = index;
        }

        /// <summary>
        /// Overwrites the default set in the constructor; RowReaderBase.SetColumnPosition calls it
        /// for each column.
        /// </summary>
        public void SetPosition(int value)
        {
            position = value;
        }

        public int GetPosition()
        {
            return position;
        }
    }
}
