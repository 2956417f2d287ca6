/*
 * Describes a column fed by a LineRow. The alias is the row's current value for the spec's label.
 * The column is typed from the spec's CLR type, with sizes taken from ReaderDefaults. The source
 * cannot be reset and returns no direct value.
 */
namespace DataProvider {
    internal sealed class MappedColumnSource : ColumnInfo {
        private LineRow row;
        private ColumnSpec3 dColumnTableDefinition;
        private string _strDesignationName;
        private int nRes;
        public MappedColumnSource(int nRes, LineRow row, ColumnSpec3 dColumnTableDefinition, string strDesignationName) {
            this.nRes=nRes;
            this.row=row;
            this.dColumnTableDefinition=dColumnTableDefinition;
            this._strDesignationName=strDesignationName;
        }

        public bool CanReset() {
            return false;
        }

        public object GetValueFrom(ResultSet amIn, int intRes) {
            object o = null;
            return o;
        }

        public string GetAlias(ResultSet amIn) {
            return this.row.GetName(dColumnTableDefinition.Label);
        }

        public ConnectionSettings5 CreateColumn() {
            int typeCode = DataTypeNames.K(dColumnTableDefinition.GetClrType());
            // The sizes array must have at least three entries, because entries 0, 1 and 2 are
            // passed to the column.
            int[] sizes = ReaderDefaults.m(typeCode,dColumnTableDefinition.Alias,(string)null);
            ConnectionSettings5 cdOut = new ExtendedSettings(nRes,"","","","",dColumnTableDefinition.Label,dColumnTableDefinition.Label,DataTypeNames.K(dColumnTableDefinition.GetClrType()),0,sizes[0],sizes[1],sizes[2],false,false,false,true,true,false,false,null,null,null);
            return (cdOut);
        }
    }
}
