using System;
using System.Collections.Generic;

namespace SalesforceConnector
{
    /// <summary>
    /// Wraps a parsed statement and exposes the parts needed to build the SOQL query.
    /// </summary>
    ///
    internal class QueryStatementAdapter : vL
    {
        private SoqlStatementBuilder builder = null;
        private readonly bool translatePickListFields;
        private readonly ConnectionSettings connection;
        private string selectList = null, resolvedName = null;
        private bool initialized = false, hasJoins = false, isSelfRelation = false;
        private ObjectReference statement;
        private readonly ObjectList<Object> bindValues = null;
        // This is the flag that tells me if I need to pre-parse
        private readonly bool preParse = false;
        private readonly bool useDisplayNames;

        /// <summary>
        /// preParse suppresses the picklist label rewrite in EnsureInitialized and is passed on to
        /// the SOQL builder.
        /// </summary>
        public QueryStatementAdapter(ConnectionSettings connection, ObjectReference statement, bool preParse)
        {
            this.statement = statement;
            this.connection = connection;

            this.preParse = preParse;
            this.bindValues = new ObjectList<Object>();

            // Both settings are read once here, so later changes to the connection do not affect
            // this adapter.
            this.useDisplayNames = SalesforceDataLoader.UsesDisplayNamesOrStripSuffix((ConnectionHandle)connection);
            this.translatePickListFields = ((ConnectionHandle)this.connection).ES("TranslatePickListFields", false);
        }

        /// <summary>
        /// Returns the query text built for the given argument.
        /// </summary>
        public string GetFieldPath(string name)
        {
            EnsureInitialized();
            string value = this.builder.BuildQuery(name);
            return value;
        }

        /// <summary>
        /// Returns the where clause of the query.
        /// </summary>
        public string GetWhereClause()
        {
            EnsureInitialized();
            string value = this.builder.GetWhereClause();
            return value;
        }

        /// <summary>
        /// Returns the having clause of the query.
        /// </summary>
        public string GetOrderClause()
        {
            EnsureInitialized();
            string c = this.builder.GetHavingClause();
            return c;
        }

        /// <summary>
        /// Returns the select list of the query.
        /// </summary>
        ///
        /// <returns>The select list, built once and then reused.</returns>
        public string GetTableName()
        {
            EnsureInitialized();
            string value;

            // The select list is cached after the first call, so later builder changes are not
            // reflected.
            if (this.selectList != null)
            {
                value = this.selectList;
            }
            else
            {
                this.selectList = this.builder.GetSelectList();
                value = this.selectList;
            }
            return value;
        }

        /// <summary>
        /// Returns the group by clause of the query.
        /// </summary>
        public string GetGroupClause()
        {
            EnsureInitialized();
            string iResults = this.builder.GetGroupByClause();
            return iResults;
        }

        /// <summary>
        /// Returns whether the statement is a Qtp statement.
        /// </summary>
        public bool IsCustomStatement()
        {
            EnsureInitialized();
            bool isUserInfoQuery = this.statement is Qtp;
            return isUserInfoQuery;
        }

        /// <summary>
        /// Returns the name of the SObject from the Query statement
        /// </summary>
        ///
        /// <returns>SObject Name</returns>
        public string GetAlias()
        {
            EnsureInitialized();
            string value = this.builder.GetRelationResolver().BuildFieldList();
            return value;
        }

        /// <summary>
        /// Makes sure that the statement has been prepared.
        /// </summary>
        public void EnsureLoaded()
        {
            EnsureInitialized();
        }

        /// <summary>
        /// Returns whether the query joins related objects.
        /// </summary>
        public bool HasAggregates()
        {
            // Unlike the other getters, this one does not call EnsureInitialized. It reports false
            // until some other getter has prepared the statement.
            bool limitTooSmall = hasJoins;
            return limitTooSmall;
        }

        /// <summary>
        /// Returns whether the query relates an object to itself.
        /// </summary>
        public bool IsDistinct()
        {
            EnsureInitialized();
            bool checkRelation = isSelfRelation;
            return checkRelation;
        }

        /// <summary>
        /// Returns the selector text of the query.
        /// </summary>
        public string GetLimitClause()
        {
            EnsureInitialized();
            string value = this.builder.GetSelectorText();
            return value;
        }

        /// <summary>
        /// Returns a map of related table names to the aliased field elements.
        /// </summary>
        public LookupMap<string, string> BuildRelationshipXml()
        {
            LookupMap<string, string> hm = new LookupMap<string, string>();

            for (int i = 0; i < this.statement.hM().L(); i++)
            {
                string name = this.statement.hM().O(i).n();
                string columnName = name.ToLower();
                //                    &&  checks that we didn't end on the period
                if (columnName.IndexOf("__r.") > 0 && columnName.IndexOf("__r.") + 3 == columnName.IndexOf(".")
                    && (columnName.Length > columnName.IndexOf(".") + 1))
                {
                    // The table part keeps its original position but comes from the lower-cased
                    // name, so keys are lower case.
                    string tableName = StringHelper.J(columnName, 0, columnName.IndexOf('.'));
                    columnName = StringHelper.H(columnName, tableName.Length + 1);
                    string aliasName = GetUserAlias(i);
                    // Fields without a user alias are left out of the map.
                    if (!aliasName.Equals(""))
                    {
                        // A later field for the same relationship is passed to aS under the same
                        // key.
                        hm.aS(tableName, DataUtils.TS("<{0}>{1}</{0}>", DataUtils.sH(columnName), aliasName));
                    }
                }
                else if (name.IndexOf(".") > 0)
                {
                    // Other dotted names qualify only when they have exactly two parts and the
                    // first part is not the statement's own table. They are keyed with the
                    // "@evdefen_relation" suffix to keep them apart from "__r" keys.
                    string[] strs = DataUtils.FY(name, true, '.');
                    if (strs.Length == 2 && !DataUtils.AM(strs[0], this.statement.B()))
                    {
                        string aliasName = GetUserAlias(i);
                        if (!aliasName.Equals(""))
                        {
                            hm.aS(strs[0] + "@evdefen_relation", DataUtils.TS("<{0}>{1}</{0}>", strs[1], aliasName));
                        }
                    }
                }
            }

            return hm;
        }

        /// <summary>
        /// Returns the polymorphic reference fields whose Type and ExternalFieldName fields are also selected.
        /// </summary>
        public ObjectList<RelationshipInfo> GetPolymorphicRelations()
        {
            ObjectList<RelationshipInfo> foundExts = new ObjectList<RelationshipInfo>();
            FieldTable table = QueryMetadata.z(this.connection, this.statement.B());

            BatchList<ColumnEntry> fields = this.statement.hM();
            for (int i = 0; i < fields.L(); i++)
            {
                string colName = fields.O(i).n();
                string tbl = fields.O(i).X();
                // Only fields that exist in the table description are checked for the
                // IsPolymorphic flag.
                if (table.t(colName, tbl))
                {
                    FieldDescriptor2 recs = table.p(colName);
                    bool isPolyref = DataUtils.Ar(recs.Il("IsPolymorphic"), false);
                    if (isPolyref)
                    {
                        RelationshipInfo fi = new RelationshipInfo();
                        fi.referenceFieldName = SalesforceDataLoader.ResolveColumnName(useDisplayNames, table, colName);
                        fi.filterXml = GetUserAlias(i);
                        fi.relationshipName = recs.Il("RelationShipName");
                        foundExts.Add(fi);
                    }
                }
            }

            ObjectList<RelationshipInfo> fkFoundInfo = new ObjectList<RelationshipInfo>();

            using (IFieldEnumerator<RelationshipInfo> exts = foundExts.A())
            {
                while (exts.MoveNext())
                {
                    RelationshipInfo ex = exts.Current;
                    // The companion columns are found by suffix. For example, a reference field
                    // "Owner" pairs with "OwnerType" and "OwnerExternalFieldName".
                    string cyName = ex.referenceFieldName + "Type";
                    string exName = ex.referenceFieldName + "ExternalFieldName";

                    for (int i = 0; i < fields.L(); i++)
                    {
                        if (DataUtils.AM(cyName, fields.O(i).n()))
                        {
                            ex.typeFilterXml = GetUserAlias(i);
                        }
                        else if (DataUtils.AM(exName, fields.O(i).n()))
                        {
                            ex.externalFieldFilterXml = GetUserAlias(i);
                        }
                    }

                    // A polymorphic field is returned only when both companion columns carry a
                    // user alias. Unaliased companions drop the field.
                    if (!DataUtils.sg(ex.typeFilterXml) && !DataUtils.sg(ex.externalFieldFilterXml))
                    {
                        fkFoundInfo.Add(ex);
                    }
                }
            }

            return fkFoundInfo;
        }

        /// <summary>
        /// ユーザー指定のエイリアスがもしあれば返す。
        /// </summary>
        ///
        /// <param name="idx">フィールドインデックス</param>
        ///
        /// <returns>エイリアス</returns>
        private string GetUserAlias(int idx)
        {
            string alias = "";

            // A field whose alias chain fails is logged at level 3 and treated as having no alias,
            // rather than failing the query.
            try
            {
                alias = this.statement.hM().O(idx).hT().hR().H("");
            }
            catch (Exception e)
            {
                if (this.connection.wE() != null)
                {
                    this.connection.wE().gw(3, LogCategory.QD, e);
                }
            }

            return alias;
        }

        /// <summary>
        /// Returns the list of FIeldDefinition of Create Table.
        /// </summary>
        ///
        /// <returns>List of FIeldDefinition of Create table.</returns>
        public BatchList<FieldDefinition> GetCreateTableColumns()
        {
            BatchList<FieldDefinition> candidates;

            if (this.statement is KEE)
            {
                try
                {
                    KEE ct = (KEE)this.statement;
                    candidates = ct.q();
                }
                catch (Exception e)
                {
                    // Parser errors are rethrown as ServiceException with the original message
                    // text.
                    throw new ServiceException("Create table exception: " + DataUtils.vg(e));
                }
            }
            else
            {
                candidates = new BatchList<FieldDefinition>();
            }

            return candidates;
        }

        public BatchList<FieldDefinition> GetAlterTableColumns()
        {
            BatchList<FieldDefinition> candidates = null;
            if (this.statement is QueryBuilder)
            {
                try
                {
                    QueryBuilder at = (QueryBuilder)this.statement;
                    candidates = at.p().O();
                }
                catch (Exception e)
                {
                    throw new ServiceException("Alter table exception: " + DataUtils.vg(e));
                }
            }
            else
            {
                candidates = new BatchList<FieldDefinition>();
            }

            return candidates;
        }

        public DdlAction GetAlterStatementInfo()
        {
            DdlAction candidates = null;
            if (this.statement is QueryBuilder)
            {
                QueryBuilder at = (QueryBuilder)this.statement;
                candidates = at.p().s();
            }
            else
            {
                // Only alter statements carry DDL actions. Any other statement type throws here,
                // unlike GetAlterTableColumns, which returns an empty list.
                throw new ServiceException("Invalid statement type");
            }

            return candidates;
        }

        public void EnsureInitialized()
        {
            // Only QueryEntry statements build a SOQL builder. For other statement types, builder
            // stays null and the builder getters would dereference null.
            if (this.statement is QueryEntry)
            {
                // The initialized flag makes preparation run once, so the picklist rewrite and
                // bind value collection are not repeated.
                if (!initialized)
                {
                    QueryEntry sc = (QueryEntry)this.statement;

                    // The picklist rewrite is attempted on a copied tree. If the rewrite fails,
                    // the exception is swallowed and the unrewritten statement is used.
                    if (this.translatePickListFields && !preParse)
                    {
                        try
                        {
                            OrderSource source = new OrderSource(sc).dz();
                            new PickListLabelRewriter(this.connection).VisitNode(source);
                            sc = (QueryEntry)source.d();
                        }
                        catch (Exception) { }
                    }
                    this.resolvedName = QueryHelpers.GetTableName(sc);
                    this.builder = new SoqlStatementBuilder((ConnectionHandle)this.connection, sc, bindValues, useDisplayNames, preParse);

                    // When there are joins and the resolver finds relations, the parent table
                    // replaces the name taken from the statement.
                    if (sc.Mw() != null && sc.Mw().L() > 0)
                    {
                        RelationshipResolver cqr = this.builder.GetRelationResolver();
                        if (cqr.GetRelationCount() > 0)
                        {
                            hasJoins = (cqr.GetJoinCount() > 0);
                            isSelfRelation = (cqr.GetRelationKind() == RecordKind.KEYWORD_SELF);
                            this.resolvedName = cqr.GetParentTableName();
                        }
                    }

                    initialized = true;
                }
            }
            else if (this.statement is QueryContext)
            {
                // This branch sets no flag, so it runs again on every call.
                this.resolvedName = this.statement.B();
            }
        }

        /// <summary>
        /// Returns the indexes of the selected columns.
        /// </summary>
        public ObjectList<int> GetColumnIndexes()
        {
            EnsureInitialized();
            ObjectList<int> order = builder.GetSelectIndexes();
            return order;
        }

        /// <summary>
        /// Returns the order by builder of the query.
        /// </summary>
        public OrderByBuilder GetSortInfo()
        {
            EnsureInitialized();
            OrderByBuilder parseTree = this.builder.GetOrderByBuilder();
            return parseTree;
        }

        /// <summary>
        /// Returns the select clause builder of the query.
        /// </summary>
        public SelectClauseBuilder GetPagingInfo()
        {
            EnsureInitialized();
            SelectClauseBuilder c = builder.GetFieldSet();
            return c;
        }

        /// <summary>
        /// Returns the where clause builder of the query.
        /// </summary>
        public SoqlWhereBuilder GetFilterInfo()
        {
            EnsureInitialized();
            SoqlWhereBuilder joinQueryInfo = builder.GetFilterBuilder();
            return joinQueryInfo;
        }

        /// <summary>
        /// Returns the statement that has been parsed.
        /// </summary>
        /// <returns>Query statement</returns>
        public ObjectReference GetStatement()
        {
            ObjectReference cct = this.statement;
            return cct;
        }

        /// <summary>
        /// Returns the name of the table the query reads from.
        /// </summary>
        public string GetResolvedName()
        {
            this.EnsureInitialized();
            string dollarField = resolvedName;
            return dollarField;
        }

        /// <summary>
        /// Returns the bind values of the query.
        /// </summary>
        public ObjectList<Object> GetBindValues()
        {
            this.EnsureInitialized();
            var dollarFormat = bindValues;
            return dollarFormat;
        }
    }
}
