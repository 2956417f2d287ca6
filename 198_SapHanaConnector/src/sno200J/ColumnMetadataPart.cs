/*
 * Turns a block of column descriptors into ColumnInfo objects. ls takes the bytes from I.IV(a),
 * walks w fixed 24-byte entries, and resolves each entry's four name offsets against a string area
 * that begins right after the last entry. lY does nothing, and GetColumns returns the array ls
 * built, or null before ls runs.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class ColumnMetadataPart : VVB
    {
        public ColumnMetadataPart(VVc packet) : base(48, packet)
        {
        }

        public override void lY()
        {
        }

        public override void ls()
        {
            this.columns = new ColumnInfo[this.w];
            byte[] array = I.IV(this.a);
            int offset = 0;
            int i = 0;
            while (i < this.w)
            {
                ColumnInfo column = new ColumnInfo();
                this.columns[i] = column;
                // Bit 0 of mode clears nullable: mode 3 gives false, while mode 2 leaves it true.
                int mode = ByteReader.GetByte(array, offset++);
                column.mode = mode;
                if ((mode & 1) > 0)
                {
                    column.nullable = false;
                }
                column.dataType = ByteReader.GetByte(array, offset++);
                column.fraction = ByteReader.GetShort(array, offset);
                // A stored 32767 is kept as 0 instead.
                if (column.fraction == 32767)
                {
                    column.fraction = 0;
                }
                offset += 2;
                column.length = ByteReader.GetShort(array, offset);
                offset += 2;
                // These two bytes are skipped. Together with 1+1+2+2 and four 4-byte offsets, each
                // entry spans 24 bytes, which the 24 * w below relies on.
                offset += 2;
                int tableOffset = ByteReader.GetInt(array, offset);
                offset += 4;
                // -1 marks an absent name and leaves the field null. Otherwise the offset is
                // relative to the string area: with w = 3 that area starts at byte 72, so offset 5
                // puts the length byte at 77 and the text from 78. The three offsets below follow
                // the same rule.
                if (tableOffset != -1)
                {
                    tableOffset += 24 * this.w;
                    int length = ByteReader.GetByte(array, tableOffset);
                    column.tableName = VFl.h(array, tableOffset + 1, length);
                }
                int schemaOffset = ByteReader.GetInt(array, offset);
                offset += 4;
                if (schemaOffset != -1)
                {
                    schemaOffset += 24 * this.w;
                    int length = ByteReader.GetByte(array, schemaOffset);
                    column.schemaName = VFl.h(array, schemaOffset + 1, length);
                }
                int columnOffset = ByteReader.GetInt(array, offset);
                offset += 4;
                if (columnOffset != -1)
                {
                    columnOffset += 24 * this.w;
                    int length = ByteReader.GetByte(array, columnOffset);
                    column.columnName = VFl.h(array, columnOffset + 1, length);
                }
                int displayOffset = ByteReader.GetInt(array, offset);
                offset += 4;
                if (displayOffset != -1)
                {
                    displayOffset += 24 * this.w;
                    int length = ByteReader.GetByte(array, displayOffset);
                    column.displayName = VFl.h(array, displayOffset + 1, length);
                }
                i++;
            }
            R();
        }

        public ColumnInfo[] GetColumns()
        {
            return this.columns;
        }

        private ColumnInfo[] columns;
    }
}
