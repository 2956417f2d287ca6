/*
 * Lists table types for sys_tableTypes from the connection's dialect. Every name in the array from
 * st() becomes a row of type TABLE, and every name from sP() becomes a row of type VIEW. Without a
 * dialect, it falls back to one row of each type.
 */
using System;

namespace DataProviderSettings {

    internal sealed class TableTypesSchema : SystemTable
    {
        /// <summary>
        /// The two columns are built directly with ColumnDescriptor2 instead of the Create helpers.
        /// Both have size 50 and pass TableName twice.
        /// </summary>
        public TableTypesSchema() : base("sys_tableTypes")
        {
            //------------------------------------
            // COLUMNS
            //------------------------------------

            FixedColumnCount = 2;

            extraColumns = new ColumnFactory[] {
            };

            columns = new ColumnInfo[FixedColumnCount + extraColumns.Length];
            columns[0] = new ColumnDescriptor2(0,"EvdeFen","GaltaLor",TableName,TableName,"Name","Name",16,0,50,0,0,false,false,false,false,false,false,false,null,null,null);
            columns[1] = new ColumnDescriptor2(1,"EvdeFen","GaltaLor",TableName,TableName,"Type","Type",16,0,50,0,0,false,false,false,false,false,false,false,null,null,null);

            InitializeColumns();
        }
        public static readonly int NameIndex = 0;
        public static readonly int TypeIndex = 1;

        public override RowList<IValueTree> BuildRows(ProviderContext proc, RestrictionBag where, ColumnBinder order)
        {
            SageConnection spawn = (SageConnection)((ConnectionMetadataProvider)proc).GetContext();

            //------------------------------------
            // GENERATING
            //------------------------------------

            TableTypeSource tableType=spawn.GetDialect();
            String[] aName;
            String[] aVal;
            // For example, a null dialect gives two rows: ("TABLE","TABLE") followed by
            // ("VIEW","VIEW").
            if (tableType != null)
            {
                aName = tableType.st();
                aVal = tableType.sP();
            }
            else {
                aName = new String[]{"TABLE"};
                aVal = new String[]{"VIEW"};
            }
            RowList<IValueTree> outEntities = new RowList<IValueTree>();
           
            for (int i = 0; i < aName.Length; i++)
            {
                // Rows here are filled by Add in column order, Name then Type, instead of by
                // index.
                RowValues bd = new RowValues(columns.Length);
                bd.Add(aName[i]);
                bd.Add("TABLE");
                outEntities.Add(new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, bd, null)), true));
            }

            // View rows always follow all of the table rows.
            for (int i = 0; i < aVal.Length; i++)
            {
                RowValues bd = new RowValues(columns.Length);
                bd.Add(aVal[i]);
                bd.Add("VIEW");
                outEntities.Add(new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, bd, null)), true));
            }

            return outEntities;
        }
    }
}
