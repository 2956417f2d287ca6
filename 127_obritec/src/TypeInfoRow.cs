/*
 * Holds the 21 values of one type description, set positionally by the constructor. ToRow copies
 * them into a gIg in the same fixed order, turning the marker -1 into null in exactly three
 * integer columns. Two getters return DataType and ExtraValue2 on their own.
 */
namespace obritec
{
    internal sealed class TypeInfoRow
    {
        /// <summary>
        /// Fields are internal and writable. Their order matches the constructor parameters and the
        /// column order in ToRow, so adding or moving one means changing all three in step.
        /// </summary>
        internal string TypeName;
        internal int DataType;
        internal int ColumnSize;
        internal string LiteralPrefix;
        internal string LiteralSuffix;
        internal string CreateParams;
        internal int NullableFlag;
        internal int CaseSensitive;
        internal int Searchable;
        /// <summary>
        /// A value of -1 here, in MinimumScale and in MaximumScale means no value and becomes null
        /// in ToRow; every other integer field is copied as is, even when it is -1.
        /// </summary>
        internal int UnsignedAttribute;
        internal int FixedPrecScale;
        internal int AutoUniqueValue;
        internal string LocalTypeName;
        internal int MinimumScale;
        internal int MaximumScale;
        internal string ExtraText1;
        internal string ExtraText2;
        internal string ExtraText3;
        internal int ExtraValue1;
        internal int ExtraValue2;
        internal int ExtraValue3;

        internal TypeInfoRow(string typeName, int dataType, int columnSize, string literalPrefix, string literalSuffix, string createParams, int nullableFlag, int caseSensitive, int searchable, int unsignedAttribute, int fixedPrecScale, int autoUniqueValue, string localTypeName, int minimumScale, int maximumScale, string extraText1, string extraText2, string extraText3, int extraValue1, int extraValue2, int extraValue3)
        {
            TypeName = typeName;
            DataType = dataType;
            ColumnSize = columnSize;
            LiteralPrefix = literalPrefix;
            LiteralSuffix = literalSuffix;
            CreateParams = createParams;
            NullableFlag = nullableFlag;
            CaseSensitive = caseSensitive;
            Searchable = searchable;
            UnsignedAttribute = unsignedAttribute;
            FixedPrecScale = fixedPrecScale;
            AutoUniqueValue = autoUniqueValue;
            LocalTypeName = localTypeName;
            MinimumScale = minimumScale;
            MaximumScale = maximumScale;
            ExtraText1 = extraText1;
            ExtraText2 = extraText2;
            ExtraText3 = extraText3;
            ExtraValue1 = extraValue1;
            ExtraValue2 = extraValue2;
            ExtraValue3 = extraValue3;
        }

        /// <summary>
        /// Each Add appends one column, so a column's position is fixed by the order of these calls
        /// and the row always has 21 entries.
        /// </summary>
        public gIg ToRow()
        {
            gIg row = new gIg();
            row.Add(TypeName);
            row.Add(DataType);
            row.Add(ColumnSize);
            row.Add(LiteralPrefix);
            row.Add(LiteralSuffix);
            row.Add(CreateParams);
            row.Add(NullableFlag);
            row.Add(CaseSensitive);
            row.Add(Searchable);
            // For example, UnsignedAttribute -1 yields null in the tenth column, while 0 yields 0.
            if (UnsignedAttribute == -1)
            {
                row.Add(null);
            }
            else
            {
                row.Add(UnsignedAttribute);
            }
            row.Add(FixedPrecScale);
            row.Add(AutoUniqueValue);
            row.Add(LocalTypeName);
            // The two scale columns apply the same -1 check one after the other, so both can be
            // null in one row.
            if (MinimumScale == -1)
            {
                row.Add(null);
            }
            else
            {
                row.Add(MinimumScale);
            }
            if (MaximumScale == -1)
            {
                row.Add(null);
            }
            else
            {
                row.Add(MaximumScale);
            }
            // The six extra columns are added with no -1 mapping, so an ExtraValue1 of -1 stays -1
            // in the row.
            row.Add(ExtraText1);
            row.Add(ExtraText2);
            row.Add(ExtraText3);
            row.Add(ExtraValue1);
            row.Add(ExtraValue2);
            row.Add(ExtraValue3);
            return row;
        }

        /// <summary>
        /// Returns the field directly, the same value ToRow puts in the last column but one.
        /// </summary>
        public int GetExtraValue2()
        {
            return ExtraValue2;
        }

        public int GetDataType()
        {
            return DataType;
        }
    }
}
