/*
 * Reads one output column from the node that evaluates a table-valued function, using that
 * function's WITH column definition. Its value is text taken from the node's current row, and its
 * metadata comes from the definition's type.
 */
namespace QueryEngine {
    internal sealed class FunctionColumnAccessor : IFieldReader {
        IOptionSet function;
        ColumnDefinition2 argument;
        string originalName;
        int position;

        public FunctionColumnAccessor( int outerColumnPos, IOptionSet function, ColumnDefinition2 functionArgument, string originalName ) {
            this.position = outerColumnPos;
            this.function = function;
            this.argument = functionArgument;
            this.originalName = originalName;
        }

        public bool IsEmpty() {
            bool result = false;
            return result;
        }

        public object ReadValue( DbConnection2 processor, int optimize ) {
            object result = null;
            return result;
        }

        public string ReadText( DbConnection2 processor ) {
            // Asks the node for the current row's value under the definition's name, u. This is
            // the name the WITH clause declared, not the original select-list name.
            string result = this.function.Format( this.argument.u );
            return result;
        }

        public ColumnMetadata GetField() {
            // The SQL type code comes from the definition's R() value. ColumnTypeMapper.B returns
            // three sizes, which fill the size fields of the descriptor at this output position.
            int typeId = SchemaHelper.GetTypeCode( this.argument.R() );
            int[] sizes = ColumnTypeMapper.B( typeId, this.argument.o, null );
            ColumnMetadata result = new ExtendedDescriptor( this.position, "", "", "", "", this.argument.u, this.argument.u, SchemaHelper.GetTypeCode( this.argument.R() ), 0, sizes[ 0 ], sizes[ 1 ], sizes[ 2 ], false, false, false, true, true, false, false, null, null, null );
            return result;
        }
    }
}
