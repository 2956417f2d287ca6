/*
 * Exposes a rowset named sys_connection_hierarchy with two columns, Context and Definition.
 * Initialize builds both field descriptors and then runs the base initialization, and it must run
 * first because GetRowset sizes every row from I. GetRowset walks the fixed HierarchyNames list,
 * optionally narrowed by a Context restriction. For each entry it keeps, it reads the definition
 * text from the HierarchyData resource and adds one row.
 */
using System;

namespace ExcelOnline.Settings {
    ///<summary>
    ///See the help file for a detailed description.
    ///</summary>
    internal sealed class ConnectionHierarchyRowset : RowsetBase {

        public readonly static int ContextColumn = 0;
        public readonly static int DefinitionColumn = 1;

        /// <summary>
        /// Each entry starts with an underscore, which GetRowset strips before the resource lookup,
        /// so "_ado" is read as "ado".
        /// </summary>
        public static readonly string[] HierarchyNames = {
                "_ado",
                "_synch",
                "_datahubh"
        };

        ///<summary>
        ///Initializes a new instance of the schema.
        ///</summary>
        public ConnectionHierarchyRowset()
            : base("sys_connection_hierarchy") {
        }

        ///<summary>
        ///<para>Retrieves the schema-specific columns.</para>
        ///</summary>
        public override void Initialize() {
            A = 2;

            dzp = new ColumnDefinition[] { };

            I = new FieldDescriptor[A + dzp.Length];
            I[ContextColumn] = X(ContextColumn, "Context", 255);
            I[DefinitionColumn] = X(DefinitionColumn, "Definition", 20000);

            base.Initialize();
        }

        ///<summary>
        ///<para>Retrieves runtime metadata.</para>
        ///</summary>
        public override IssueList<RowData> GetRowset(DataSourceBase defn, QueryNode restrictValues, Options columnList) {

            string context = m(restrictValues, "Context", columnList);

            IssueList<RowData> returnRows = new IssueList<RowData>();

            for (int index = 0; index < HierarchyNames.Length; index++) {
                string extension = HierarchyNames[index];
                // When a Context restriction is present, entries for which ValueHelper.Iv returns
                // false are skipped. A null context keeps all three entries.
                if (context != null && !ValueHelper.Iv(context, extension)) {
                    continue;
                }

                string name = extension.Substring(1);
                string definition;
                try {
                    definition = (string)ValueHelper.Pl("HierarchyData", name);
                }
                catch (Exception ex) {
                    // A failed resource read is rethrown through gde.E with the stripped name, so
                    // the error identifies the entry that failed.
                    throw gde.E("Core", "Error reading the resource file : '{0}'", ex, name);
                }

                ColumnList mapping = new ColumnList(I.Length);
                mapping.q(I.Length);
                // The Context cell keeps the underscore-prefixed name, even though the lookup used
                // the stripped one.
                mapping.o(ContextColumn, extension);
                mapping.o(DefinitionColumn, definition);

                RowData row = new RowResult(new RowEnvelope("", new RowDefinition(false, dzq, mapping, (ColumnList)null)), true);
                returnRows.Add(row);
            }
            return returnRows;
        }
    }
}
