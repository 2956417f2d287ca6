/*
 * Builds per-column arrays that link the columns a command needs to ordinals in a DataReaderBase
 * and to column metadata. The CommandParameter constructor picks the required columns, the
 * selected columns and the table according to the operation type, then chains to the main
 * constructor. The main constructor may load table metadata through DbUtilities. When no columns
 * were selected, it falls back to one ColumnExpression per metadata entry. Subclasses can hook
 * Initialize, which is called once after the arrays are allocated, and InitializeField, which is
 * called after each slot is filled.
 */
using System;

namespace QueryEngine {
    internal class ReaderFieldMap {
        public readonly string[] FieldNames, LowerNames;
        public readonly IColumnInfo[] FieldInfos;
        public readonly int[] ordinals;
        private static NodeList<Expression> BuildColumnList(TableInfo method, ColumnMetadataCollection columnNames) {
            NodeList<Expression> a = new NodeList<Expression>();
            for (int i = 0; i < columnNames.g(); i++) {
                a.Add(new ColumnExpression(method, columnNames.GetColumnName(i)));
            }
            return a;
        }
    public ReaderFieldMap(DataReaderBase gAr, CommandParameter restrictions, IResultSource schemaElement, ColumnMetadataCollection columnLabels, bool ignoreTypeCheck) :
        this(gAr, GetRequiredColumns(restrictions), GetSelectedColumns(restrictions), GetTable(restrictions), columnLabels, schemaElement, ignoreTypeCheck)
    {
    }

    public ReaderFieldMap(DataReaderBase gAr, NodeList<Expression> requiredColumns, NodeList<Expression> possibleColumns, TableInfo method, ColumnMetadataCollection columnLabels,
        IResultSource schemaElement, bool ignoreTypeCheck)
        {
            // Metadata is created here only when a table is known and no labels were passed in.
            if (method != null && columnLabels == null)
                columnLabels = DbUtilities.CreateTableInfo(schemaElement, method.I(), method.V(), method.A());

            if (possibleColumns.fv() == 0 && columnLabels != null)
                possibleColumns = BuildColumnList(method, columnLabels);
            
        // FieldNames is sized by the required columns but the other three arrays by the possible
        // columns, and the loop indexes all four with the same i, so possibleColumns must hold at
        // least as many entries as requiredColumns.
        FieldNames = new string[requiredColumns.fv()];
        FieldInfos = new IColumnInfo[possibleColumns.fv()];
        LowerNames = new string[possibleColumns.fv()];
        ordinals = new int[possibleColumns.fv()];

        Initialize();

        for (int i = 0; i < requiredColumns.fv(); i++) {
            FieldNames[i] = requiredColumns.A(i).e();
            // The ordinal is looked up with the lower-cased name; a name the reader cannot resolve
            // leaves -1 in ordinals[i].
            ordinals[i] = gAr.GetOrdinal(FieldNames[i].ToLower());
            LowerNames[i] = possibleColumns.A(i).e().ToLower();

            if (columnLabels != null) {
                // With ignoreTypeCheck, the metadata is searched by name through
                // IndexOfColumnByName and a miss stores null; otherwise FindColumn supplies the
                // entry.
                if (ignoreTypeCheck) {
                    int index = columnLabels.IndexOfColumnByName(possibleColumns.A(i).e(), null);
                    FieldInfos[i] = index == -1 ? null : columnLabels.GetColumn(index);
                }
                else
                    FieldInfos[i] = columnLabels.FindColumn(possibleColumns.A(i).e());
            }

            InitializeField(i);
        }
    }

    public virtual void Initialize() {
        /* No Action */
    }

    public virtual void InitializeField(int i) {
        /* No Action */
    }

    private static NodeList<Expression> GetRequiredColumns(CommandParameter restrictions) {
            NodeList<Expression> arr = null;

            // Operation types other than the four tested leave the result null; for
            // OperationType.i, the required and selected lists come from the same Q().j().fJ()
            // path.
            if (restrictions.p() == OperationType.j)
                arr = restrictions.z().H().fJ();
            else if (restrictions.p() == OperationType.k)
                arr = restrictions.BJ().H().fJ();
            else if (restrictions.p() == OperationType.l)
                arr = restrictions.BB().V().fJ();

            else if (restrictions.p() == OperationType.i)
                arr = restrictions.Q().j().fJ();

            return arr;
        }

    private static NodeList<Expression> GetSelectedColumns(CommandParameter restrictions) {
            NodeList<Expression> arr = null;

            // Follows GetRequiredColumns but takes fJ() directly from the operation object,
            // without the nested H() or V() step used there, except for OperationType.i.
            if (restrictions.p() == OperationType.j)
                arr = restrictions.z().fJ();
            else if (restrictions.p() == OperationType.k)
                arr = restrictions.BJ().fJ();
            else if (restrictions.p() == OperationType.l)
                arr = restrictions.BB().fJ();

            else if (restrictions.p() == OperationType.i)
                arr = restrictions.Q().j().fJ();

            return arr;
        }

    private static TableInfo GetTable(CommandParameter restrictions) {
            TableInfo method = null;

            if (restrictions.p() == OperationType.j)
                method = restrictions.z().fu();
            else if (restrictions.p() == OperationType.k)
                method = restrictions.BJ().fu();
            else if (restrictions.p() == OperationType.l)
                method = restrictions.BB().fu();

            else if (restrictions.p() == OperationType.i)
                method = restrictions.Q().fu();

            return method;
        }
    }
}
