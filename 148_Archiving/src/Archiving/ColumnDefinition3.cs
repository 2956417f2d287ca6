/*
 * Describes one column by name and display name and turns it into a ColumnMetadata record for a
 * given position in a table. SetOwner must be called before CreateColumn, because CreateColumn
 * reads Owner.F for every name it passes, and a null Owner makes it throw. The length and two
 * further type attributes come from one static TypeMapper that all instances share, keyed by
 * dataType.
 */
namespace Archiving {
     class ColumnDefinition3 {
        public ColumnDefinition3() {
        }

		public ColumnDefinition3(string columnName, string displayName) {
            this.ColumnName = columnName;
            this.DisplayName = displayName;
        }
		
		public void SetOwner(TableOwner owner) {
            this.Owner = owner;
        }
        
        public virtual ColumnDefinition CreateColumn(int ordinal, string tableName) {
            int length;
            ColumnDefinition column;
            
            // dataType starts at 16. In that case the length is fixed at 255 instead of being
            // looked up through typeMapper.D.
            if (this.dataType == 16) {
                length = 255;
            } else {
                length = typeMapper.D(this.dataType);
            }

			// When Owner.F is true, each name string goes through StringUtil.lW first; otherwise
			// the raw strings are passed.
			column = new ColumnMetadata(
					ordinal, 
					this.Owner.F ? StringUtil.lW("EvdeFen") : "EvdeFen", 
					this.Owner.F ? StringUtil.lW("MySQL") : "MySQL",  
					this.Owner.F ? StringUtil.lW(tableName) : tableName, 
					this.Owner.F ? StringUtil.lW(tableName) : tableName, 
					this.Owner.F ? StringUtil.lW(this.ColumnName) : this.ColumnName,
					this.Owner.F ? StringUtil.lW(this.ColumnName) : this.ColumnName, 
					this.dataType, 0, length, 
					typeMapper.L(this.dataType),
					typeMapper.s(this.dataType), 
					false, false, false, true, 
					false, false, false, 
					null, null, null);
			return column;
        }

        public virtual string GetDisplayName() {
            return this.DisplayName;
        }

        public string GetComment() {
            return this.comment;
        }

        protected internal string ColumnName;
        protected internal string DisplayName;
        
        protected internal TableOwner Owner;
        
        private string comment;
        
        private int dataType = 16;
        
        private static TypeMapper typeMapper = new TypeMapper(null);
    }
}
