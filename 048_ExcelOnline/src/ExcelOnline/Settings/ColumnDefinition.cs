/*
 * Holds a column's name and caption and, once an entity is supplied through Bind, builds a
 * FieldDescriptor for that column with ColumnBuilder. Bind must run before CreateColumn, because
 * CreateColumn reads entity.X for every string it passes, and a null entity would throw
 * NullReferenceException.
 */
namespace ExcelOnline.Settings {
    internal sealed class ColumnDefinition {

        public readonly string Name;
        public readonly string Caption;
        private LqY entity;

        public ColumnDefinition(string name, string type) {
            Name = name;
            // The second constructor argument, named type, is stored as Caption, and neither
            // argument is checked.
            Caption = type;
        }

        public void Bind(LqY connectorEntity) {
            entity = connectorEntity;
        }

        /// <summary>
        /// Catalog and schema are fixed, dbname serves as both table and base column name, and Name
        /// serves as both name and label; when entity.X is true, each of these strings goes through
        /// ValueHelper.kF first. The numeric and flag arguments are constant whatever the input.
        /// </summary>
        public FieldDescriptor CreateColumn(int ordinal, string dbname) {
            FieldDescriptor factory =
            new ColumnBuilder(ordinal,  // Ordinal position
            entity.X ? ValueHelper.kF("EvdeFen") : "EvdeFen",   // Catalog
            entity.X ? ValueHelper.kF("ExcelOnline") : "ExcelOnline",   // Schema
            entity.X ? ValueHelper.kF(dbname) : dbname,   // Table
            entity.X ? ValueHelper.kF(dbname) : dbname,   // DbBaseColumnName
            entity.X ? ValueHelper.kF(Name) : Name, // Name
            entity.X ? ValueHelper.kF(Name) : Name, // ColumnLabel
            16,   // DataType
            0,    // Size
            255,  // Precision
            0,    // Scale
            0,    // IntervalType
            false,
            false,
            false,
            true,
            false,
            false,
            false,
            null, null, null);
            return factory;
        }
    }
}
