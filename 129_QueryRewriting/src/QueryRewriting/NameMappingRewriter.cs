/*
 * Rewrites table qualifiers and column-definition names on top of the QueryRewriter walk. Table
 * sources and FROM tables pass through ApplyQualifiers, which clears catalog and schema unless the
 * matching keep flag is set and rebuilds the SqlTable only when a qualifier differs, before the
 * base class continues into nested parts. Column definitions go through TranslateNames, whose
 * returned names are written back into the node before the base hook runs.
 */
using QueryRewriting;

namespace QueryRewriting
{
    class NameMappingRewriter : QueryRewriter 
    {
        /// <summary>
        /// Dereferenced in TranslateNames, so it must be non-null before any column definition is
        /// translated.
        /// </summary>
        protected internal NameMapper Translator = null;
        private bool keepCatalog = false;
        private bool keepSchema = false;


        public NameMappingRewriter(NameMapper translator, bool keepCatalog, bool keepSchema)
        {
            this.Translator = translator;
            this.keepCatalog = keepCatalog;
            this.keepSchema = keepSchema;
        }

        protected override ColumnReference2 RewriteTableSource(ColumnReference2 aNode)
        {
            ColumnReference ghlNode;
            ColumnReference2 dseResult;
            // AllColumnsRef is tested first because it is also a ColumnReference; the other order
            // would rebuild it as a plain column reference.
            if (aNode is AllColumnsRef)
            {
                ghlNode = (AllColumnsRef)aNode;
                dseResult = new AllColumnsRef(ApplyQualifiers(ghlNode.GetTable()));
            }
            else if (aNode is ColumnReference)
            {
                ghlNode = (ColumnReference)aNode;
                // A new node is built even when ApplyQualifiers returns the same table; the alias
                // is carried over only when IsNullable() is true.
                if (ghlNode.IsNullable())
                {
                    dseResult = new ColumnReference(ApplyQualifiers(ghlNode.GetTable()), ghlNode.GetName(), ghlNode.GetAlias(), ghlNode.GetOperand());
                }
                else
                {
                    dseResult = new ColumnReference(ApplyQualifiers(ghlNode.GetTable()), ghlNode.GetName(), ghlNode.GetOperand());
                } // if ghlNode.IsNullable()...
            }
            else
            {
                dseResult = base.RewriteTableSource(aNode);
            } // if aNode is AllColumnsRef...
            return dseResult;
        } // RewriteTableSource

        protected override SqlTable RewriteSelectCoreSource(SqlTable aNode)
        {
            // Qualifiers are applied before the base recursion, and because the base re-enters
            // this override for inner tables and joins, every nested SqlTable is trimmed too.
            SqlTable dpxReturn = base.RewriteSelectCoreSource(ApplyQualifiers(aNode));
            return dpxReturn;
        } // RewriteSelectCoreSource

        protected override ColumnDefinition2 RewriteColumnRef(ColumnDefinition2 aNode)
        {

            if (!Compare.yO(aNode.a))
            {
                int index = NameMapper.gc(aNode.a);
                bool pushDown = NameMapper.gY(index);

                // The index from NameMapper.gc selects the field layout: here g is passed as both
                // schema and column with a null table, slot 2 replaces g and o is cleared;
                // otherwise slots 0 to 2 replace a, g and o in turn.
                if (NameMapper.gf(index))
                {
                    string[] ret = TranslateNames(aNode.a, aNode.g, null, aNode.g, pushDown);
                    aNode.a = ret[0];
                    aNode.g = ret[2];
                    aNode.o = "";
                }
                else
                {
                    string[] ret = TranslateNames(aNode.a, aNode.g, aNode.g, aNode.o, pushDown);
                    aNode.a = ret[0];
                    aNode.g = ret[1];
                    aNode.o = ret[2];
                } // if NameMapper.gf(index)...
            } // if !Compare.yO(aNode.a)

            ColumnDefinition2 aReturn = base.RewriteColumnRef(aNode);
            return aReturn;
        } // RewriteColumnRef

        protected virtual string[] TranslateNames(string catalog, string schema, string table, string column, bool pushDown)
        {
            // The schema, table and column arguments become tableID, columnID and funID in that
            // order, each through Compare.se with -1 as its second argument; callers read slots 0
            // to 2 of the returned array.
            int tableID = Compare.se(schema, -1);
            int columnID = Compare.se(table, -1);
            int funID = Compare.se(column, -1);
            MappingResult aFuncInfo = this.Translator.Y(catalog, tableID, columnID, funID, pushDown);
            string[] aReturn = NameMapper.y(aFuncInfo, tableID, columnID, funID);
            return aReturn;
        } // TranslateNames


        private SqlTable ApplyQualifiers(SqlTable aNode)
        {
            SqlTable tempNode;
            if (aNode == null)
            {
                return aNode;
            } // if aNode==null
            else
            {
                string cGat = aNode.d();
                string cGae = aNode.H();

                if (keepCatalog == false)
                {
                    cGat = null;
                } // if keepCatalog == false
                if (keepSchema == false)
                {
                    cGae = null;
                } // if keepSchema == false

                // When Compare.sm does not accept both pairs, every other property is copied
                // through the builder chain QueryRewriter also uses; otherwise the original
                // instance returns, so the base class's reference checks see no change.
                if (!(Compare.sm(cGat, aNode.d()) && Compare.sm(cGae, aNode.H())))
                {
                    tempNode = SqlTable.k(cGat, cGae, aNode.V()).W(aNode.A()).A(aNode.c()).V(aNode.n()).F(aNode.F()).b(aNode.y()).x(aNode.z()).z(aNode.Sd()).k();
                }
                else
                {
                    tempNode = aNode;
                } // if (!Compare.sm(...
            } // aNode==null
            return tempNode;

        } // ApplyQualifiers
    }  // class NameMappingRewriter
} // namespace QueryRewriting
