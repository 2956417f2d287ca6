/*
 * Holds read-only schema facts about one table or view column, all set once by a constructor, with
 * nullable fields that callers can leave empty.
 */
using QueryRewriting;

namespace QueryRewriting {
    /// <summary>
    /// Describes a column of a table or view, when available.
    /// </summary>
    internal class ColumnSpec {
        /// <summary>
        /// Copied from the argument; the shorter constructor also passes it as Size.
        /// </summary>
        public readonly int Ordinal;
        public readonly int Size;
        public readonly int Precision;
        public readonly int Scale;
        public readonly int Length;
        public readonly string ColumnName;
        public readonly string Description;
        public readonly string TypeName;
        public readonly string Collation;
        public readonly string DefaultValue;
        /// <summary>
        /// This nullable field and the ones after it stay null when a caller passes null, so
        /// readers must test HasValue.
        /// </summary>
        public readonly int? CharacterLength;
        public readonly int? MaxLength;
        public readonly int? MinValue;
        public readonly int? MaxValue;
        public readonly int? Increment;
        public readonly bool? IsNullable;
        public readonly bool? IsPrimaryKey;
        public readonly bool? IsUnique;
        public readonly bool? IsComputed;
        /// <summary>
        /// Forwards ordinal as the size and null as the increment; for example ordinal 3 gives Size
        /// 3 and Increment null.
        /// </summary>
        public ColumnSpec(string columnName, int ordinal, int precision, string typeName, string collation, string defaultValue, int scale, bool? isNullable, int length, bool? isPrimaryKey, bool? isUnique, bool? isComputed, string description, int? characterLength, int? maxLength, int? minValue, int? maxValue) : this(columnName, ordinal, precision, typeName, collation, defaultValue, scale, isNullable, length, isPrimaryKey, isUnique, isComputed, description, characterLength, maxLength, ordinal, minValue, maxValue, default(int?)) {
        }

        /// <summary>
        /// Assigns each argument directly without checks, so nulls and negative numbers are kept
        /// exactly as passed.
        /// </summary>
        public ColumnSpec(string columnName, int ordinal, int precision, string typeName, string collation, string defaultValue, int scale, bool? isNullable, int length, bool? isPrimaryKey, bool? isUnique, bool? isComputed, string description, int? characterLength, int? maxLength, int size, int? minValue, int? maxValue, int? increment) {
            this.ColumnName = columnName;
            this.Ordinal = ordinal;
            this.Precision = precision;
            this.TypeName = typeName;
            this.Collation = collation;
            this.DefaultValue = defaultValue;
            this.Scale = scale;
            this.IsNullable = isNullable;
            this.Length = length;
            this.IsPrimaryKey = isPrimaryKey;
            this.IsUnique = isUnique;
            this.IsComputed = isComputed;
            this.Description = description;
            this.CharacterLength = characterLength;
            this.MaxLength = maxLength;
            this.Size = size;
            this.MinValue = minValue;
            this.MaxValue = maxValue;
            this.Increment = increment;
        }
    }
}
