namespace QueryEngine {
    // Returns a value of apply definition.
    internal sealed class SourceColumnAccessor : IFieldReader {
        ColumnMetadata definition;
        int position;

        public SourceColumnAccessor( ColumnMetadata outputDefinitionSrc, int outerColumn ) {
            this.definition = outputDefinitionSrc;
            this.position = outerColumn;
        }

        // Returns true if the value is copyable.
        public bool IsEmpty() {
            bool result = true;
            return result;
        }

        // Returns a value of a column based on definition.
        public object ReadValue( DbConnection2 processor, int optimize ) {
            // Reads by the base cursor's ordinal, not by the output position.
            object result = processor.GetScaledValue( this.definition.GetOrdinal(), optimize );
            return result;
        }

        public string ReadText( DbConnection2 processor ) {
            string result = null;
            return result;
        }

        public ColumnMetadata GetField() {
            ColumnMetadata result = new ColumnMetadata( this.position, this.definition );
            return result;
        }
    }
}
