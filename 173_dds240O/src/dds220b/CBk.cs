/*
 * Maps a source column to the CYE at the same position in mappedColumns, found by IndexOf in
 * sourceColumns, or to null when the column is absent, so the two lists must line up by index.
 */
using System;

namespace dds220b
{
    internal sealed class CBk : wz
    {
        private CYE[] mappedColumns;
        private CsH<CsG> sourceColumns;

        public CBk(CsH<CsG> sourceColumns, CYE[] mappedColumns)
        {
            this.sourceColumns = sourceColumns;
            this.mappedColumns = mappedColumns;
        }

        public override CYE Jk(CMd metadata, CsG column)
        {
            int position = sourceColumns.IndexOf(column);
            if (position > -1)
            {
                return this.mappedColumns[position];
            }
            return null;
        }
    }
}
