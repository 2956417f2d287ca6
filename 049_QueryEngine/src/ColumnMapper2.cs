namespace QueryEngine {
    using System;

    /// <summary>
    /// Represents the field converter that renames the fields based on the specified field mapping.
    /// </summary>
    internal sealed class ColumnMapper2 : ColumnResolverBase {
        /// <summary>
        /// Represents the mapped columns.
        /// </summary>
        private ColumnList<ColumnBase> mappedColumns;
        /// <summary>
        /// Represents the original columns.
        /// </summary>
        private ColumnList<ColumnBase> originalColumns;

        /// <summary>
        /// Represents the array of data reader fields.
        /// </summary>
        private ColumnMetadata[] fields;
        /// <summary>
        /// Represents the array of base data reader fields.
        /// </summary>
        private ColumnMetadata[] baseFields;

        /// <summary>
        /// Initializes a new instance of this class with the specified mapped columns, original columns, base data reader fields, and data reader fields.
        /// </summary>
        /// <param name="mapped">A ColumnList value.</param>
        /// <param name="original">A ColumnList value.</param>
        /// <param name="baseMetadata">An Array of ColumnMetadata values.</param>
        /// <param name="metadata">An Array of ColumnMetadata values.</param>
        public ColumnMapper2(ColumnList<ColumnBase> mapped, ColumnList<ColumnBase> original, ColumnMetadata[] baseMetadata, ColumnMetadata[] metadata) {
            mappedColumns = mapped;
            originalColumns = original;
            fields = metadata;
            baseFields = baseMetadata;
        }

        /// <summary>
        /// Renames the data reader field with the specified target field.
        /// </summary>
        /// <param name="field">A QueryField value.</param>
        /// <param name="column">A ColumnBase value.</param>
        /// <returns>A ColumnMetadata value.</returns>
        public override ColumnMetadata MapColumn(QueryField field, ColumnBase column) {
            // Columns not found in the mapped list give null, and it is up to the caller to handle
            // that.
            var index = mappedColumns.IndexOf(column);

            ColumnMetadata metadata, baseMetadata;
            ColumnBase mapped;
            string displayName, tableName;
            ColumnMetadata result;
            if (index > -1) {
                metadata = fields[index];
                // Without base metadata, the field's own metadata is used as its base; otherwise
                // both arrays are indexed in the same order as mappedColumns.
                baseMetadata = baseFields == null ? metadata : baseFields[index];
                mapped = mappedColumns.t(index);
                // A name set on the mapped column overrides the name in the reader metadata; a
                // null name falls back to the metadata.
                displayName = mapped.h() == null ? metadata.GetDisplayName() : mapped.h();
                tableName = mapped.n() == null ? metadata.GetTableName() : mapped.n();
                result = ExtendedDescriptor.FromDescriptor(index, mapped.C(), null, displayName, tableName, baseMetadata);
            } else {
                result = null;
            }

            return result;
        }
    }
}
