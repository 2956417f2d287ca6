/*
 * Builds the schema metadata and request URLs for a data provider backed by the Graph REST API.
 * lIe and lIS write one row per table or view into a dSv row set, giving its name, href, entity,
 * expansion URL and flags. lII reads those rows back through this.eln.s and turns the matching
 * metadata entity types into column rows, adding reference-id columns that link child tables to
 * parents. leU turns a parsed query into a URL path plus mode flags, which callers read through
 * its accessors, and lIG puts an leU to work for one request. lIx and lIZ fill in the URL and JSON
 * body for forwarding or moving a message. The leU steps must run in order: R stores the
 * connection, query, table info and user or group ids, and only then can c build the URL from
 * them.
 */
namespace ceo230G {
    using System;
    using System.Data;
    using System.Web;
    using System.ComponentModel;
    using System.Resources;
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    /// Sw entry point that prepares a single request: it sets up the context, creates an leU from
    /// C, stores the URL that leU builds in X, then runs YW, converting one kind of kU error into
    /// JPJ.
    /// </summary>
    internal class lIG : lxU, Sw {
        
        public void EY(dSv context) {
            this.j(context);
            this.c("yyyy-MM-dd\'T\'HH:mm:ss.fffZ");
            this.E = "4.0";
            lIr.y(((lGG)this).a);
            leU builder = new leU();
            builder.R(C);
            ((lGG)this).a.gg("useetags", "false");
            this.ell = false;
            this.X = builder.c();
            // Only kU is caught here; any other exception type from YW passes through untouched.
            try {
                this.YW(context);
            }
            catch (kU error) {
                string message = qd.bC(error);
                // The check is an exact substring match on the text that qd.bC extracts from the
                // error, so a changed wording or casing of that message sends the error down the
                // plain rethrow path.
                bool isOtherError = (message.Contains("Resource could not be discovered.") == false);
                if (isOtherError) {
                    // A bare throw keeps the original kU and its stack trace for every error other
                    // than the not-discovered case.
                    throw;
                }
                else {
                    // The not-discovered case is surfaced as JPJ carrying only the message text;
                    // the original kU is not attached.
                    throw new JPJ(message);
                }
            }
        }
        
        /// <summary>
        /// Explicit Sw implementation that returns whatever the inherited y produces.
        /// </summary>
        string Sw.SU() {
            string result = this.y();
            return result;
        }
    }
    
    /// <summary>
    /// Prepares a forward-message request by setting r to the target URL and w to the JSON body,
    /// both built from parameters read through this.a.Fb.
    /// </summary>
    internal class lIx : lIa {
        
        public override void Nd() {
            string baseUrl = this.a.Fb("url");
            string recipient = this.a.Fb("ToRecipients");
            string comment = this.a.Fb("Comment");
            string messageId = this.a.Fb("MessageId");
            // Both user values go through HttpUtility.JavaScriptStringEncode, which escapes
            // quotes, backslashes and control characters, so a comment such as say "hi" is written
            // as say \"hi\" and cannot end the JSON string early. The body always lists exactly
            // one recipient address.
            string body = ("{"
                        + ("\"comment\":\"" 
                        + (HttpUtility.JavaScriptStringEncode(comment) 
                        + ("\", \"toRecipients\": [{\"emailAddress\": {\"address\":\"" 
                        + (HttpUtility.JavaScriptStringEncode(recipient) 
                        + "\"}}]}")))));
            // Plain concatenation with no separators added: baseUrl and this.v must carry their
            // own slashes. For a MessageId of m1 the URL ends in messages/m1/forward.
            this.r = (baseUrl 
                        + (this.v 
                        + ("messages/" 
                        + (messageId + "/forward"))));
            this.w = body;
            return;
        }
    }
    
    /// <summary>
    /// Sw entry point that passes its context, together with an lIr built from "AdminAuthURL", to
    /// the inherited T.
    /// </summary>
    internal class lIv : lOx, Sw {
        
        public void EY(dSv context) {
            this.T(context, new lIr("AdminAuthURL"));
            return;
        }
    }
    
    /// <summary>
    /// Sw entry point that passes its context, together with an lIr built from "AccessToken", to
    /// the inherited l.
    /// </summary>
    internal class lIc : lxd, Sw {
        
        public void EY(dSv context) {
            this.l(context, new lIr("AccessToken"));
            return;
        }
    }
    
    /// <summary>
    /// Sw entry point that passes its context, together with an lIr built from "AuthURL", to the
    /// inherited l.
    /// </summary>
    internal class lIO : lxY, Sw {
        
        public void EY(dSv context) {
            this.l(context, new lIr("AuthURL"));
            return;
        }
    }
    
    /// <summary>
    /// Turns Graph metadata entity types into column rows for the tables that this.eln lists. Table
    /// rows are matched to entity types by their "entity" value, and extra columns are added so
    /// that child tables reference their parent's Id.
    /// </summary>
    internal class lII : lxt, Sw {
        
        /// <summary>
        /// Every table row in the order eln returned them; all integer indexes stored in
        /// tableIndexesByEntity are positions in this array.
        /// </summary>
        private dJY[] tableRows;
        
        /// <summary>
        /// The first document that E sees, kept so that iC can walk its containers; iC's loop
        /// dereferences it, so at least one E call must have set it before that loop runs.
        /// </summary>
        private lct metadataDocument = null;
        
        /// <summary>
        /// Maps an entity value to the positions of every table row that carries it, since several
        /// tables can share one entity.
        /// </summary>
        private dbw<string, Jbq<int>> tableIndexesByEntity = new dbw<string, Jbq<int>>();
        
        /// <summary>
        /// Names of entity types queued by X(document, typeName); E handles a non-table entity type
        /// only while its name is in this list, and removes it once done.
        /// </summary>
        private Jbq<string> pendingEntities = new Jbq<string>();
        
        /// <summary>
        /// Table rows whose columns have not been written yet; E removes each row after writing it,
        /// and iC handles whatever is left.
        /// </summary>
        private Jbq<dJY> pendingTables = new Jbq<dJY>();
        
        /// <summary>
        /// For an entity, the first and second elements that qd.Fv gives for its
        /// "other:containsReferenceKey" value split on "-&gt;". Element 0 is compared with the
        /// parent entity name in AddChildReferenceColumns, and element 1 with a property name in C.
        /// </summary>
        private dbw<string, string[]> referenceKeys = new dbw<string, string[]>();
        
        private dbw<string, Jbq<string>> referenceColumns = new dbw<string, Jbq<string>>();
        
        /// <summary>
        /// Loads all table rows, indexes them by entity and reference key, sets the base flags, and
        /// then hands over to R; the indexing must be complete before R runs, because column
        /// generation reads these maps.
        /// </summary>
        public void EY(dSv context) {
            this.j(context);
            lIr.y(this.a);
            try {
                // Any exception raised while reading or indexing the rows is wrapped in rq, so
                // callers never see the raw type.
                this.tableRows = this.eln.s(null, null, null, false).dH();
                for (int index = 0; (index < this.tableRows.Length); index = (index + 1)) {
                    // Every row is queued, including rows that are left out of the entity index
                    // below.
                    this.pendingTables.Add(this.tableRows[index]);
                    if ((qd.Ft(this.tableRows[index].it("entity")) == false)) {
                        Jbq<int> indexes;
                        if ((this.tableIndexesByEntity.y(this.tableRows[index].it("entity")) == null)) {
                            indexes = new Jbq<int>();
                        }
                        else {
                            indexes = this.tableIndexesByEntity.y(this.tableRows[index].it("entity"));
                        }
                        indexes.Add(index);
                        this.tableIndexesByEntity.y(this.tableRows[index].it("entity"), indexes);
                        if ((qd.Ft(this.tableRows[index].it("other:containsReferenceKey")) == false)) {
                            this.referenceKeys.y(this.tableRows[index].it("entity"), new string[] {
                                        qd.Fv(this.tableRows[index].it("other:containsReferenceKey"), "->")[0],
                                        qd.Fv(this.tableRows[index].it("other:containsReferenceKey"), "->")[1]});
                        }
                    }
                }
            }
            catch (Exception error) {
                throw new rq(error);
            }
            this.b = false;
            this.ell = false;
            this.eny = false;
            this.enw = false;
            this.enx = true;
            this.elm = false;
            // R runs last, after all the maps and flags above are in place.
            this.R(context);
        }
        
        /// <summary>
        /// Runs the base pass first, then handles the tables that the base pass left in
        /// pendingTables, and finally appends the reference-id columns collected by I.
        /// </summary>
        protected internal override void iC(lct document, dSv rows) {
            base.iC(document, rows);
            // The loop walks this separate list object rather than pendingTables itself, because E
            // removes entries from pendingTables while the loop runs.
            Jbq<dJY> tables = new Jbq<dJY>();
            tables.D(this.pendingTables);
            for (int index = 0; (index < tables.dW()); index = (index + 1)) {
                foreach (lOl container in this.metadataDocument.eqy) {
                    string entityName = tables.gY(index).it("entity");
                    // Entity types are looked up by the "microsoft.graph." prefix plus the row's
                    // entity value; each container that holds one produces a call to E with no
                    // entity set.
                    if ((container.R.ContainsKey(("microsoft.graph." + entityName)) == true)) {
                        lcw entityType = container.R.y("microsoft.graph." + entityName);
                        this.E(this.metadataDocument, rows, tables.gY(index).O(), entityType, container, null, entityName);
                        this.ens.Clear();
                    }
                    // This check sits inside the container loop, so for an entity that qd.yx
                    // matches against "Attachment", a userId column row (valid in where,
                    // reflected, internal name EvdeFen.UserId) is added once per container.
                    if ((qd.yx(entityName, "Attachment") == true)) {
                        this.X(((lGG)this).C, tables.gY(index).O(), "userId", "Edm.String", "false", "EvdeFen.UserId", true, "");
                    }
                }
            }
            dJY[] allTables = this.tableRows;
            for (int position = 0; (position < allTables.Length); position = (position + 1)) {
                dJY table = allTables[position];
                this.j(table.O());
            }
        }
        
        /// <summary>
        /// Writes columns for one entity type in one of two ways. If the type is a table entity,
        /// every pending table row with that entity is processed and removed. Otherwise the type is
        /// processed once, and only if X queued it. Any other type returns early, and that early
        /// return also skips capturing metadataDocument.
        /// </summary>
        protected internal override void E(lct document, dSv rows, string tableName, lcw entityType, lOl container, lcP entitySet, string entityName) {
            if ((this.tableIndexesByEntity.ContainsKey(entityType.Q) == true)) {
                // The loop bound is re-read on each pass because rows are removed inside the loop.
                for (int index = 0; (index < this.pendingTables.dW()); index = (index + 1)) {
                    if ((qd.Ft(entityType.M) == false)) {
                        // Queues the type named in entityType.M so that a later E call for it
                        // takes the pendingEntities branch; this step repeats for every pass of
                        // the loop, not only the passes that match.
                        this.X(document, entityType.M);
                    }
                    if ((entityType.Q.Equals(this.pendingTables.gY(index).it("entity")) == true)) {
                        // The row's own table name replaces the tableName argument, so one entity
                        // type can fill several tables.
                        base.E(document, rows, this.pendingTables.gY(index).O(), entityType, container, entitySet, entityName);
                        if ((qd.yv(this.pendingTables.gY(index).it("other:hasChildTables"), false) == true)) {
                            this.AddChildReferenceColumns(entityType);
                        }
                        this.ens.Clear();
                        // index-- offsets the removal. With pending rows [A, B, C] and a match at
                        // index 0, A is removed, index drops to -1, the loop's increment brings it
                        // back to 0, and B is checked next instead of being skipped.
                        this.pendingTables.RemoveAt(index--);
                    }
                }
            }
            else {
                if ((this.pendingEntities.Contains(entityType.Q) == true)) {
                    if ((qd.Ft(entityType.M) == false)) {
                        this.X(document, entityType.M);
                    }
                    base.E(document, rows, tableName, entityType, container, entitySet, entityName);
                    // Removing the name makes a repeated E call for the same non-table type return
                    // without writing anything.
                    this.pendingEntities.Remove(entityType.Q);
                }
                else {
                    return;
                }
            }
            // Only the first document is kept, and only when E actually processed a type.
            if ((this.metadataDocument == null)) {
                this.metadataDocument = document;
            }
        }
        
        /// <summary>
        /// For a parent table entity, finds the properties that lead to child tables and adds a
        /// column of the form entity name plus "Id" to those child tables. It is only called from
        /// E's table-entity branch, so entityType.Q is always a key of tableIndexesByEntity here.
        /// </summary>
        private void AddChildReferenceColumns(lcw entityType) {
            foreach (lcn property in entityType.eqi) {
                string[] typeParts = qd.FH(property.F, '.');
                // The property's type name is the last element that qd.FH gives for property.F
                // split on '.'.
                string typeName = typeParts[typeParts.Length - 1];
                // Skips child types whose reference key already names this entity as parent; those
                // tables get their parent link through C instead.
                if ((this.referenceKeys.ContainsKey(typeName) && qd.yx(this.referenceKeys.y(typeName)[0], entityType.Q))) {
                    continue;
                }
                // The property must point to a table entity, must have property.A set, and must
                // not be the case where lle.j holds for the type and this entity while the type
                // maps to exactly one table.
                if ((this.tableIndexesByEntity.ContainsKey(typeName) 
                            && ((lle.j(typeName, entityType.Q) && (this.tableIndexesByEntity.y(typeName).dW() == 1)) == false) 
                            && property.A)) {
                    // For user and group parents, the column is not written straight away; every
                    // matching child table is recorded through I, and j adds the column once iC
                    // reaches its final loop.
                    if ((qd.yx(entityType.Q, "group") || qd.yx(entityType.Q, "user"))) {
                        llm<int> indexes = this.tableIndexesByEntity.y(typeName).s();
                        try {
                            for (; indexes.MoveNext()
                                        == true; ) {
                                int index = indexes.get_Current();
                                // A child table qualifies when qd.yx matches its name against the
                                // property name, or against the entity name plus the property
                                // name.
                                if ((qd.yx(this.tableRows[index].O(), property.g) || qd.yx(this.tableRows[index].O(), (entityType.Q + property.g)))) {
                                    this.I(this.tableRows[index].O(), entityType.Q);
                                }
                            }
                        }
                        finally {
                            if ((indexes != null)) {
                                ((System.IDisposable)(indexes)).Dispose();
                            }
                        }
                    }
                    else {
                        // For any other parent, lIr.w picks one child table, and the column is
                        // written immediately through g, so it is not marked valid in where. For a
                        // parent entity named calendar, the column is calendarId, and its
                        // References value is the first calendar table's name plus ".Id".
                        string childTable = lIr.w(property.g, entityType.Q, this.tableRows, this.tableIndexesByEntity.y(typeName));
                        if ((qd.yx(childTable, property.g) || qd.yx(childTable, (entityType.Q + property.g)))) {
                            this.g(((lGG)this).C, childTable, (entityType.Q + "Id"), "Edm.String", "false", (entityType.Q + "Id"), true, (this.tableRows[this.tableIndexesByEntity.y(entityType.Q).gY(0)].O() + ".Id"));
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds the base column, then links it to the parent table when this property is the
        /// reference column named in the entity's containsReferenceKey.
        /// </summary>
        protected internal override lcv C(lct document, string tableName, lcw entityType, lOk property, string columnName, string alias, string parent, string path) {
            lcv column = base.C(document, tableName, entityType, property, columnName, alias, parent, path);
            if ((this.referenceKeys.ContainsKey(entityType.Q) && qd.yx(this.referenceKeys.y(entityType.Q)[1], property.a))) {
                // For the key mailFolder->parentFolderId, the parentFolderId column of a message
                // table gets O set to the first mailFolder table's name plus ".Id", for example
                // MailFolders.Id when that table is first.
                column.O = (this.tableRows[this.tableIndexesByEntity.y(this.referenceKeys.y(entityType.Q)[0]).gY(0)].O() + ".Id");
                // Sets "includeinselect" to "true", the same key that leU.ko checks before it lets
                // a column with a non-empty he() into the select list.
                property.esx.y("includeinselect", "true");
            }
            return column;
        }
        
        /// <summary>
        /// Adds extra attributes to the current column row before the base class handles it.
        /// </summary>
        protected internal override void YH(lcv column) {
            if ((column.ert != null)) {
                // Every entry in column.ert is copied into C under the same key with an "other:"
                // prefix.
                llq iterator = column.ert.I();
                for (; iterator.Yr()
                            == true; ) {
                    string key = ((string)(iterator.YL()));
                    ((lGG)this).C.PV(("other:" + key), column.ert.y(key));
                }
            }
            // Filtering is turned off for every column when the connection's
            // DisableServerSideFiltering property is true according to qd.yv, and also for the
            // parentFolderId and displayName columns of a table that qd.yx matches against
            // "Mailfolders".
            if (((qd.yv(this.eln.rE("DisableServerSideFiltering"), false) == true) 
                        || (qd.yx(column.y, "Mailfolders") 
                        && (qd.yx(column.r, "parentFolderId") 
                        || qd.yx(column.r, "displayName"))))) {
                ((lGG)this).C.PV("other:supportsfilter", false.ToString());
            }
            // A column whose F is false gets t set to true before the base call.
            if ((column.F == false)) {
                column.t = true;
            }
            base.YH(column);
        }
        
        /// <summary>
        /// Writes a column row that is marked valid in where; no post-data value, and not a pseudo
        /// column.
        /// </summary>
        protected internal void X(dSv rows, string tableName, string columnName, string dataType, string isKey, string internalName, bool reflectValue, string references) {
            this.U(rows, tableName, columnName, dataType, isKey, internalName, reflectValue, null, true, references, false);
        }
        
        /// <summary>
        /// Same as X, except that the column is not marked valid in where.
        /// </summary>
        protected internal void g(dSv rows, string tableName, string columnName, string dataType, string isKey, string internalName, bool reflectValue, string references) {
            this.U(rows, tableName, columnName, dataType, isKey, internalName, reflectValue, null, false, references, false);
        }
        
        /// <summary>
        /// Writes one complete column row into rows and closes it with rows.Ji. Optional attributes
        /// are written only when given: post data and references only when qd.Ft reports false for
        /// them, and the where and reflect flags only when true.
        /// </summary>
        protected internal void U(dSv rows, string tableName, string columnName, string dataType, string isKey, string internalName, bool reflectValue, string postData, bool validInWhere, string references, bool isPseudoColumn) {
            rows.PV("ColumnName", columnName);
            rows.PV("other:datasourcedatatype", dataType);
            // DataTypeName is derived from the Graph type string through lxx.y and then lGG.s,
            // while the raw string is kept in other:datasourcedatatype.
            rows.PV("DataTypeName", lGG.s(lxx.y(dataType)));
            if ((validInWhere == true)) {
                rows.PV("other:isvalidinwhere", "true");
            }
            rows.PV("IsKey", isKey);
            rows.PV("other:internalcolumnname", internalName);
            if ((qd.Ft(postData) == false)) {
                rows.PV("other:includeinpostdata", postData);
            }
            if ((reflectValue == true)) {
                rows.PV("other:reflectvalue", "true");
            }
            if ((qd.Ft(references) == false)) {
                rows.PV("References", references);
            }
            rows.PV("IsPseudoColumn", isPseudoColumn.ToString());
            rows.PV("TableName", tableName);
            rows.PV("BaseCatalogName", this.eln.rH());
            rows.PV("BaseSchemaName", this.eln.rU());
            // Ji comes after all the PV calls for the row; any PV made after it belongs to the
            // next row.
            rows.Ji();
        }
        
        /// <summary>
        /// Queues a referenced type for processing; a type name that lGG.T cannot resolve among the
        /// document's containers is ignored.
        /// </summary>
        protected internal void X(lct document, string typeName) {
            lcw entityType = lGG.T(document.eqy, typeName);
            if ((entityType != null)) {
                this.pendingEntities.Add(entityType.Q);
            }
        }
        
        /// <summary>
        /// Records that tableName needs an Id column for entityName; calling it twice with the same
        /// pair adds the name twice.
        /// </summary>
        protected internal void I(string tableName, string entityName) {
            if ((this.referenceColumns.ContainsKey(tableName) == true)) {
                this.referenceColumns.y(tableName).Add(entityName);
            }
            else {
                Jbq<string> names = new Jbq<string>();
                names.Add(entityName);
                this.referenceColumns.y(tableName, names);
            }
        }
        
        /// <summary>
        /// Appends one column row per recorded entity name. For the name group the column is
        /// groupId, with internal name EvdeFen.groupId, valid in where and reflected. Tables with
        /// no recorded names are left unchanged.
        /// </summary>
        protected internal void j(string tableName) {
            if ((this.referenceColumns.ContainsKey(tableName) == true)) {
                llm<string> names = this.referenceColumns.y(tableName).s();
                try {
                    for (; names.MoveNext()
                                == true; ) {
                        string name = names.get_Current();
                        this.X(((lGG)this).C, tableName, (name + "Id"), "Edm.String", "false", ("EvdeFen." + (name + "Id")), true, "");
                    }
                }
                finally {
                    if ((names != null)) {
                        ((System.IDisposable)(names)).Dispose();
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Writes the fixed list of eight Graph table rows into the metadata row set. It only does so
    /// when OY.jQ approves the request, and it takes the connection from the "connection" value
    /// before any row is written.
    /// </summary>
    internal class lIe : lxm, Sw, JJq {
        
        public void EY(dSv rows) {
            bool shouldWrite = OY.jQ(rows);
            if ((shouldWrite == false)) {
                return;
            }
            this.ell = false;
            // eln must be set before the rows are written, because d reads the catalog and schema
            // names from it.
            this.eln = ((vS)(rows.ox("connection")));
            // The expansion URL templates contain a placeholder in braces that leU.s and
            // BuildInsertPath replace with the parent-reference value from the query.
            this.d(rows, "Calendars", "https://graph.microsoft.com/v1.0/me/calendars", "EntitySet", "calendar", null, "calendarGroups/{calendarGroupId}/calendars", "true");
            this.U(rows, "CalendarGroups", "https://graph.microsoft.com/v1.0/me/calendarGroups", "EntitySet", "calendarGroup", null, "true");
            this.B(rows, "Contacts", "https://graph.microsoft.com/v1.0/me/contacts", "EntitySet", "contact", "false");
            this.d(rows, "Events", "https://graph.microsoft.com/v1.0/me/events", "EntitySet", "event", null, "calendars/{calendarId}/events", "true");
            this.U(rows, "MailFolders", "https://graph.microsoft.com/v1.0/me/mailFolders", "EntitySet", "mailFolder", "false", "true");
            this.d(rows, "Messages", "https://graph.microsoft.com/v1.0/me/messages", "EntitySet", "message", "false", "mailFolders/{parentFolderId}/messages", "true");
            this.U(rows, "Groups", "https://graph.microsoft.com/v1.0/groups", "EntitySet", "group", "false", "true");
            this.U(rows, "Users", "https://graph.microsoft.com/v1.0/users", "EntitySet", "user", "false", "true");
        }
        
        /// <summary>
        /// Writes one table row and closes it with Ji. Optional attributes are added only when
        /// present, and two of them depend on the entity. The entity "message" gets the reference
        /// key that lII splits into referenceKeys, and "attachment" gets the required-reference
        /// flag that leU.s checks.
        /// </summary>
        public void d(dSv rows, string tableName, string href, string kind, string entity, string supportsOffset, string expansionUrl, string hasChildTables) {
            rows.PV("TableName", tableName);
            rows.PV("BaseCatalogName", this.eln.rH());
            rows.PV("BaseSchemaName", this.eln.rU());
            rows.PV("other:TableRealName", tableName);
            rows.PV("other:TableHref", href);
            rows.PV("other:TableKind", kind);
            rows.PV("Description", (tableName + " table for Outlook data provider."));
            if ((qd.Ft(expansionUrl) == false)) {
                rows.PV("other:ExpansionUrl", expansionUrl);
            }
            if ((qd.Ft(supportsOffset) == false)) {
                rows.PV("other:SupportsOffset", supportsOffset);
            }
            if ((lle.j(entity, "attachment") == true)) {
                rows.PV("other:requiredReferenceId", "true");
            }
            if ((lle.j(entity, "message") == true)) {
                rows.PV("other:containsReferenceKey", "mailFolder->parentFolderId");
            }
            if ((qd.Ft(hasChildTables) == false)) {
                rows.PV("other:hasChildTables", hasChildTables);
            }
            rows.PV("TableType", "TABLE");
            rows.PV("entity", entity);
            rows.Ji();
        }
        
        /// <summary>
        /// Shorthand for a table with neither an expansion URL nor a child-table flag.
        /// </summary>
        public void B(dSv rows, string tableName, string href, string kind, string entity, string supportsOffset) {
            this.d(rows, tableName, href, kind, entity, supportsOffset, null, null);
        }
        
        /// <summary>
        /// Shorthand for a table with no expansion URL, passing the child-table flag on.
        /// </summary>
        public void U(dSv rows, string tableName, string href, string kind, string entity, string supportsOffset, string hasChildTables) {
            this.d(rows, tableName, href, kind, entity, supportsOffset, null, hasChildTables);
        }
        
        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public string SU() {
            string result = "";
            return result;
        }
    }
    
    /// <summary>
    /// Writes the fixed list of four view rows, marked with TableType VIEW. It only does so when
    /// OY.ju approves the request, and it takes the connection from the "connection" value first.
    /// </summary>
    internal class lIS : lxG, Sw {
        
        public void EY(dSv rows) {
            bool shouldWrite = OY.ju(rows);
            if ((shouldWrite == false)) {
                return;
            }
            this.ell = false;
            this.eln = ((vS)(rows.ox("connection")));
            this.N(rows, "CalendarView", "https://graph.microsoft.com/v1.0//me/calendar/calendarView", "EntitySet", "event", null, "calendars/{calendarId}/calendarView");
            this.N(rows, "EventInstances", "https://graph.microsoft.com/v1.0/me/events/{id}/instances", "EntitySet", "event", null, "events/{eventId}/instances");
            // The href of each attachment view holds two URLs separated by a comma, written as a
            // single value.
            this.N(rows, "MessageAttachments", "https://graph.microsoft.com/v1.0/me/mail/attachments,https://graph.microsoft.com/v1.0/users/{userId}/messages/{id}/attachments/{id}", "EntitySet", "attachment", null, "messages/{messageId}/attachments");
            this.N(rows, "EventAttachments", "https://graph.microsoft.com/v1.0/me/events/attachments,https://graph.microsoft.com/v1.0/users/{userId}/events/attachments/{id}", "EntitySet", "attachment", null, "events/{eventId}/attachments");
        }
        
        /// <summary>
        /// Writes one view row and closes it with Ji. Of the four views written by EY, only the one
        /// named EventInstances (as judged by lle.j) is flagged as requiring a reference id.
        /// </summary>
        public void N(dSv rows, string viewName, string href, string kind, string entity, string supportsOffset, string expansionUrl) {
            rows.PV("TableName", viewName);
            rows.PV("BaseCatalogName", this.eln.rH());
            rows.PV("BaseSchemaName", this.eln.rU());
            rows.PV("other:TableRealName", viewName);
            rows.PV("Description", (viewName + " view for Outlook data provider."));
            rows.PV("other:TableHref", href);
            rows.PV("other:TableKind", kind);
            if ((qd.Ft(supportsOffset) == false)) {
                rows.PV("other:SupportsOffset", supportsOffset);
            }
            if ((qd.Ft(expansionUrl) == false)) {
                rows.PV("other:ExpansionUrl", expansionUrl);
            }
            if ((lle.j(viewName, "EventInstances") == true)) {
                rows.PV("other:requiredReferenceId", "true");
            }
            rows.PV("TableType", "VIEW");
            rows.PV("entity", entity);
            rows.Ji();
        }
        
        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public string SU() {
            string result = "";
            return result;
        }
    }
    
    /// <summary>
    /// Prepares a move-message request in Nd and sends it in NW; Nd must run first, because it sets
    /// resultPath, which NW passes to the client.
    /// </summary>
    internal class lIZ : lIa {
        
        private string resultPath;
        
        public override void Nd() {
            this.resultPath = "/json/";
            string baseUrl = this.a.Fb("url");
            string destinationId = this.a.Fb("DestinationId");
            string messageId = this.a.Fb("MessageId");
            // Plain concatenation as in lIx: for a MessageId of m1 the URL ends in
            // messages/m1/move.
            this.r = (baseUrl 
                        + (this.v 
                        + ("messages/" 
                        + (messageId + "/move"))));
            // DestinationId is escaped with JavaScriptStringEncode so the value stays inside its
            // JSON string.
            this.w = ("{\"DestinationId\":\"" 
                        + (HttpUtility.JavaScriptStringEncode(destinationId) + "\"}"));
            return;
        }
        
        public override void NW() {
            wc client = new wc(((lGG)this).C);
            client.yP(false);
            client.D(this.C, this.resultPath);
            return;
        }
    }
    
    /// <summary>
    /// Turns a parsed query into the path part of a Graph v1.0 URL. Along the way it records how
    /// the response should be read: the href mode, the entity kind, which columns the path already
    /// consumed, and an extra query string. R must run before c, and the accessors at the end of
    /// the class report the values from the latest c call.
    /// </summary>
    internal class leU : lxe {
        
        private dJY tableInfo;
        
        private string tableName;
        
        private string userId;
        
        private string groupId;
        
        private bool useExplicitUser;
        
        /// <summary>
        /// Lower-cased column name mapped to the literal value compared against it in the query's
        /// condition; filled by A, and extended by EnsureDateRange with default dates.
        /// </summary>
        public dbw<string, string> U = new dbw<string, string>();
        
        private JvG query = null;
        
        /// <summary>
        /// Parent-reference column obtained from lIr.w in R; s and BuildInsertPath use its name as
        /// the placeholder in the expansion URL.
        /// </summary>
        internal JZS euu = null;
        
        private string recordId = null;
        
        /// <summary>
        /// Set to "entityhref", "id" or "direct" by G and s; it stays "" when neither sets it.
        /// </summary>
        private string hrefMode = "";
        
        /// <summary>
        /// Set to "EntitySet" or "Singleton" by s when an id is present; otherwise "".
        /// </summary>
        private string entityKind = "";
        
        private string queryString = "";
        
        private bool usesEntityHref = false;
        
        /// <summary>
        /// Private and never changed in this class, so UQ always returns true.
        /// </summary>
        private bool isEnabled = true;
        
        /// <summary>
        /// Entries are only ever added, so calling c more than once lists the same column again.
        /// </summary>
        private Jbq<string> consumedColumns = new Jbq<string>();
        
        public leU() {
            this.M(true);
            this.A("");
        }
        
        /// <summary>
        /// Same setup as the default constructor, plus a walk of the condition expression to fill
        /// U.
        /// </summary>
        public leU(JGb expression) {
            this.M(true);
            this.A("");
            this.A(expression);
        }
        
        /// <summary>
        /// Reads the connection and query from the context, loads the table's metadata row and OY.e
        /// result, resolves user and group, and looks up the parent-reference column. All later
        /// path building depends on these fields.
        /// </summary>
        public void R(dSv context) {
            vS connection = ((vS)(context.ox("connection")));
            this.query = ((JvG)(context.ox("query")));
            this.tableName = this.query.l().VL();
            this.tableInfo = OY.d(connection, connection.rH(), connection.rU(), this.tableName, true, false);
            this.q = OY.e(connection, this.tableName);
            this.ResolveUserAndGroup(context);
            this.euu = lIr.w(connection, this.tableName);
            if (((this.query.f() == JcI.Update)
                        || (this.query.f() == JcI.Delete))) {
                // For Update and Delete the record id comes from the "id" value in the query's
                // l().dq(); BuildRecordPath falls back to "Id" when this is empty.
                this.recordId = OY.jP(this.query.l().dq(), "id");
            }
            if (((this.query.f() == JcI.Select)
                        && qd.yx(this.tableName, "MessageAttachments"))) {
                // Only Select queries on MessageAttachments pass "ExpandAll" to gI.
                this.gI("ExpandAll");
            }
        }
        
        /// <summary>
        /// Returns the id value from the condition. EventInstances prefers eventid when present;
        /// any other table, or EventInstances without eventid, uses id, and null means neither is
        /// present.
        /// </summary>
        public string w(string name) {
            string result;
            if ((qd.yx(name, "EventInstances")
                        && this.U.ContainsKey("eventid"))) {
                result = this.U.y("eventid");
            }
            else {
                if ((this.U.ContainsKey("id") == true)) {
                    result = this.U.y("id");
                }
                else {
                    result = null;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Returns the key name that w would read, so the two methods must stay in step; s adds
        /// this name to the consumed columns.
        /// </summary>
        public string G(string name) {
            string result;
            if ((qd.yx(name, "EventInstances")
                        && this.U.ContainsKey("eventid"))) {
                result = "eventid";
            }
            else {
                if ((this.U.ContainsKey("id") == true)) {
                    result = "id";
                }
                else {
                    result = null;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Builds "StartDateTime=&lt;start&gt;&amp;EndDateTime=&lt;end&gt;&amp;", ending in a
        /// trailing ampersand. Both keys must already be in U, which is why every caller in s runs
        /// EnsureDateRange first.
        /// </summary>
        public string p() {
            lYJ builder = new lYJ();
            builder.Fm("StartDateTime=");
            builder.Fm(bs.R(this.U.y("start_datetime"), false, true).kd(""));
            builder.Fm("&EndDateTime=");
            builder.Fm(bs.R(this.U.y("end_datetime"), false, true).kd(""));
            builder.Fm("&");
            string result = builder.ToString();
            return result;
        }
        
        /// <summary>
        /// Walks the condition recursively: both sides of every JGI are visited, and each JGS that
        /// compares a column with a literal, in either order, stores the lower-cased column name
        /// with the literal's value. Only the operand shapes are checked, the operator is not read,
        /// a null value is skipped, and a later comparison on the same column overwrites an earlier
        /// one.
        /// </summary>
        public void A(JGb expression) {
            if ((expression is JGI)) {
                JGI combined = ((JGI)(expression));
                this.A(combined.X());
                this.A(combined.I());
            }
            else {
                if ((expression is JGS)) {
                    JGS comparison = ((JGS)(expression));
                    if (((comparison.X() is Jxb)
                                && (comparison.I() is Jcx))) {
                        string value = ((Jcx)(comparison.I())).VC().I(null);
                        if ((value != null)) {
                            this.U.y(((Jxb)(comparison.X())).K().ToLower(), value);
                        }
                    }
                    else {
                        if (((comparison.I() is Jxb)
                                    && (comparison.X() is Jcx))) {
                            string value = ((Jcx)(comparison.X())).VC().I(null);
                            if ((value != null)) {
                                this.U.y(((Jxb)(comparison.I())).K().ToLower(), value);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns true for every comparison, whatever its operands and operator.
        /// </summary>
        protected internal override bool bS(JGb left, Jml operation, JGb right) {
            bool result = true;
            return result;
        }
        
        /// <summary>
        /// The user or group prefix from G comes before the operation path. G runs first, so when s
        /// also sets hrefMode and usesEntityHref, the values from s win.
        /// </summary>
        public string c() {
            string url = ("https://graph.microsoft.com/v1.0/" 
                        + (this.G() + this.BuildOperationPath()));
            return url;
        }
        
        /// <summary>
        /// Chooses the URL prefix. A groups/{groupId}/ or users/{userId}/ prefix with entity-href
        /// mode is used when a group id is set, or when the table has a userId or groupId column
        /// and the user id is neither empty nor "me"; the group wins when both are set. Otherwise
        /// "me/" is used, except in explicit-user mode or for the users and groups tables. For
        /// example, a table with a userId column and user id u1 gives users/u1/, while user id me
        /// gives me/.
        /// </summary>
        protected internal string G() {
            string prefix = "";
            if (((((((this.q.I("userId") 
                        || this.q.I("groupId")) == false) 
                        || (qd.Ft(this.userId) 
                        || "me".Equals(this.userId))) 
                        && qd.Ft(this.groupId)) == false))) {
                this.usesEntityHref = true;
                this.hrefMode = "entityhref";
                if ((qd.Ft(this.groupId) == false)) {
                    prefix = (prefix + ("groups/" 
                                + (this.groupId + "/")));
                }
                else {
                    if ((qd.Ft(this.userId) == false)) {
                        prefix = (prefix + ("users/" 
                                    + (this.userId + "/")));
                    }
                }
            }
            else {
                if (((this.useExplicitUser 
                            || (qd.yx(this.tableName, "users") 
                            || qd.yx(this.tableName, "groups"))) == false)) {
                    prefix = (prefix + "me/");
                }
            }
            // A non-empty userid in the condition is marked as consumed whichever prefix was
            // chosen.
            if ((this.U.ContainsKey("userid") 
                        && (qd.Ft(this.U.y("userid")) == false))) {
                this.consumedColumns.Add("userid");
            }
            string result = prefix;
            return result;
        }
        
        /// <summary>
        /// Dispatches on the query operation; any operation other than Select, Insert, Update or
        /// Delete yields an empty path.
        /// </summary>
        private string BuildOperationPath() {
            JcI operation = this.query.f();
            string result;
            if ((operation == JcI.Select)) {
                result = this.s();
            }
            else {
                if ((operation == JcI.Insert)) {
                    result = this.BuildInsertPath();
                }
                else {
                    if (((operation == JcI.Update)
                                || (operation == JcI.Delete))) {
                        result = this.BuildRecordPath();
                    }
                    else {
                        result = "";
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Builds the Select path in three steps. First, the parent reference is substituted into
        /// the expansion URL, or an error is raised when it is required but absent, or the
        /// lower-cased table name is used. Then CalendarView and ExtendedProperties are
        /// special-cased. Finally an id from the condition is appended.
        /// </summary>
        protected internal string s() {
            string path = "";
            string id = this.w(this.tableName);
            if (((this.euu != null) 
                        && (qd.Ft(OY.jP(this.query.u().dq(), this.euu.A())) == false))) {
                this.consumedColumns.Add(this.euu.A());
                // With Events, a parent column calendarId and value c1, the expansion URL
                // calendars/{calendarId}/events becomes calendars/c1/events. When the parent value
                // is present but neither test passes, path stays "" and only the id step below can
                // extend it.
                if ((qd.yE(this.tableInfo.it("other:ExpansionUrl"), this.euu.A(), true) 
                            || (qd.yx(this.tableName, "GroupMembers") 
                            && qd.yj(this.euu.A(), "GroupId")))) {
                    path = this.tableInfo.it("other:ExpansionUrl").Replace(("{" 
                                    + (this.euu.A() + "}")), OY.jP(this.query.u().dq(), this.euu.A()));
                    this.hrefMode = "entityhref";
                    this.usesEntityHref = true;
                }
            }
            else {
                if (((this.euu != null) 
                            && (qd.Ft(OY.jP(this.query.u().dq(), this.euu.A()))
                                && qd.yv(this.tableInfo.it("other:requiredReferenceId"), false)))) {
                    // Tables flagged other:requiredReferenceId must have a value for the parent
                    // column, otherwise a "500" error naming that column is thrown.
                    throw led.e("500", "Column {0} is required", this.euu.A());
                }
                else {
                    path = this.tableName.ToLower();
                }
            }
            // CalendarView returns here, so an id in the condition is never appended; the date
            // range goes into queryString rather than into the path.
            if ((qd.yx(this.tableName, "CalendarView") == true)) {
                this.EnsureDateRange();
                this.usesEntityHref = true;
                this.hrefMode = "entityhref";
                this.queryString = this.p();
                string calendarPath = path;
                return calendarPath;
            }
            if ((qd.yx(this.tableName, "ExtendedProperties") == true)) {
                this.usesEntityHref = true;
                this.hrefMode = "entityhref";
                string entity = OY.jP(this.query.u().dq(), "Entity");
                string entityId = OY.jP(this.query.u().dq(), "EntityId");
                // Entity, EntityId and the id from the condition are all required; if any one is
                // empty according to qd.Ft, the request fails with a "500" error.
                if (((qd.Ft(entity) 
                            || qd.Ft(entityId)) 
                            || qd.Ft(id))) {
                    throw led.e("500", "Columns {0} are required", "Entity, EntityId and Id");
                }
                else {
                    path = (qd.yd(entity) + ("s/" + entityId));
                    this.consumedColumns.Add("entity");
                    this.consumedColumns.Add("entityId");
                    this.consumedColumns.Add("id");
                    this.eov.F.Add("singleValueExtendedProperties");
                    this.eov.w.Add(new lYJ(("id eq \'" 
                                        + (id + "\'"))));
                    this.eov.J.Add(false);
                }
            }
            // ExtendedProperties has already used the id as a filter, so it is not appended again.
            if (((qd.Ft(id) == false) 
                        && (qd.yx(this.tableName, "ExtendedProperties") == false))) {
                if ((qd.yx(this.tableName, "MessageAttachments") == false)) {
                    this.hrefMode = "id";
                }
                // EventInstances keeps the id out of the path. The date range is appended as a
                // query string, for example
                // events/e1/instances?StartDateTime=...&EndDateTime=...&, and the response is read
                // in direct mode as an entity set.
                if ((qd.yx(this.tableName, "EventInstances") == true)) {
                    this.EnsureDateRange();
                    path = (path 
                                + ('?' 
                                + this.p()));
                    this.hrefMode = "direct";
                    this.entityKind = "EntitySet";
                }
                else {
                    // Every other table reads a single entity, for example events/e1 for Events
                    // with id e1 and no parent reference.
                    path = (path 
                                + ('/' 
                                + id));
                    this.usesEntityHref = true;
                    this.entityKind = "Singleton";
                    if ((qd.Ft(id) == false)) {
                        this.consumedColumns.Add(this.G(this.tableName));
                    }
                }
            }
            string result = path;
            return result;
        }
        
        /// <summary>
        /// Fills in missing range ends. With no dates, both ends start from bs.K() and start is
        /// moved by p(-30). With only an end, start is built from it and moved by p(-30), and end
        /// is left as given. With only a start, end is built from it and moved by p(30). With both,
        /// nothing changes. Results are written back as strings for p to read.
        /// </summary>
        private void EnsureDateRange() {
            bs end = null;
            bs start = null;
            if ((this.U.ContainsKey("start_datetime") == false)) {
                if ((this.U.ContainsKey("end_datetime") == false)) {
                    end = bs.K();
                    start = bs.K();
                }
                else {
                    start = bs.w(this.U.y("end_datetime"));
                }
                start.p(-30);
            }
            else {
                if ((this.U.ContainsKey("end_datetime") == false)) {
                    end = bs.w(this.U.y("start_datetime"));
                    end.p(30);
                }
            }
            if ((start != null)) {
                this.U.y("start_datetime", start.ToString());
            }
            if ((end != null)) {
                this.U.y("end_datetime", end.ToString());
            }
        }
        
        /// <summary>
        /// Builds the Insert path from the expansion URL, using the parent value among the inserted
        /// values. Without a parent-reference column, or with an empty value for it, the path stays
        /// "".
        /// </summary>
        private string BuildInsertPath() {
            string path = "";
            if ((this.euu != null)) {
                string parentId = this.D(this.euu.A(), this.euu.Vo());
                if ((qd.Ft(parentId) == false)) {
                    path = qd.yC(this.tableInfo.it("other:ExpansionUrl"), ("{" 
                                    + (this.euu.A() + "}")), parentId);
                    path = qd.yC(path, ("/" 
                                    + (this.tableName.ToLower() + "")), "");
                }
            }
            string result = path;
            return result;
        }
        
        /// <summary>
        /// Returns the inserted value for the column only when exactly one value matches; zero or
        /// several matches give "", and so does a single value whose Vr() is true.
        /// </summary>
        public string D(string column, string alias) {
            string value = "";
            JGq<JGf> values = this.query.l().l(column, alias);
            if ((values.A() == 1)) {
                value = (values.X(0).Vr() ? "" : values.X(0).Vk().VC().I(""));
            }
            string result = value;
            return result;
        }
        
        /// <summary>
        /// Uses the record id from R, or else the "Id" value from the query; if both are empty a
        /// "500" error is thrown. For Contacts and id k1 the path is contacts/k1.
        /// </summary>
        private string BuildRecordPath() {
            string path;
            if ((qd.Ft(this.recordId) == true)) {
                if ((qd.Ft(OY.jP(this.query.l().dq(), "Id")) == false)) {
                    this.recordId = OY.jP(this.query.l().dq(), "Id");
                }
                else {
                    throw led.e("500", "Column {0} is required", "Id");
                }
            }
            path = ((this.tableName.ToLower() + "/") + this.recordId);
            return path;
        }
        
        /// <summary>
        /// Lets a column into the select list only when its he() is empty according to qd.Ft, or
        /// when its "includeinselect" value is true; all other columns are dropped.
        /// </summary>
        protected internal override void ko(JZS column, string prefix, lYJ builder, Jbq<string> names) {
            if ((qd.Ft(column.he()) || qd.yv(column.it("includeinselect"), false))) {
                base.ko(column, prefix, builder, names);
            }
        }
        
        /// <summary>
        /// User and group ids come first from the query's l().dq() values. When those are null and
        /// the query is an Update or Insert, they come from the inserted values instead. The
        /// connection properties UserId and GroupId are used only when both ids are still empty.
        /// </summary>
        private void ResolveUserAndGroup(dSv context) {
            vS connection = ((vS)(context.ox("connection")));
            this.useExplicitUser = lxO.y(connection);
            if ((this.query.l().dq() != null)) {
                this.userId = OY.jP(this.query.l().dq(), "UserId");
                this.groupId = OY.jP(this.query.l().dq(), "GroupId");
            }
            else {
                if (((this.query.f() == JcI.Update)
                            || (this.query.f() == JcI.Insert))) {
                    this.userId = this.FindInsertValue("userId");
                    this.groupId = this.FindInsertValue("groupId");
                }
            }
            if ((qd.Ft(this.userId) 
                        && qd.Ft(this.groupId))) {
                this.userId = connection.rE("UserId");
                this.groupId = connection.rE("GroupId");
            }
            // In explicit-user mode, a table with a userId column must end up with a user id,
            // otherwise a "500" error naming UserId is thrown.
            if (((this.useExplicitUser 
                        && this.q.I("userId")) 
                        && qd.Ft(this.userId))) {
                throw led.e("500", "Required Input or Connection Property: [{0}] is missing, or not supported by this query.", "UserId");
            }
        }
        
        /// <summary>
        /// Returns the parsed value of the first inserted item whose name qd.yx matches columnName.
        /// The search stops and returns null as soon as an item has no Vk(), even if a later item
        /// would match; the finally block disposes the iterator on every return path.
        /// </summary>
        private string FindInsertValue(string columnName) {
            JGt<JGf> iterator = this.query.l().dY().j();
            try {
                for (; iterator.MoveNext()
                            == true; ) {
                    JGf item = iterator.get_Current();
                    JUP parsed = new JUP();
                    if ((item.Vk() == null)) {
                        string missing = null;
                        return missing;
                    }
                    OY.O(((Jcx)(item.Vk())), parsed);
                    if (((parsed.a != null) 
                                && qd.yx(columnName, item.K()))) {
                        string found = parsed.a;
                        return found;
                    }
                }
            }
            finally {
                if ((iterator != null)) {
                    ((System.IDisposable)(iterator)).Dispose();
                }
            }
            string result = null;
            return result;
        }
        
        /// <summary>
        /// Returns the href mode chosen by the latest c call.
        /// </summary>
        public string Up() {
            string result = this.hrefMode;
            return result;
        }
        
        /// <summary>
        /// Returns the entity kind set by s, or "" when no id was given.
        /// </summary>
        public string Uc() {
            string result = this.entityKind;
            return result;
        }
        
        public bool UG() {
            bool result = this.usesEntityHref;
            return result;
        }
        
        /// <summary>
        /// Returns the names of the columns that the built URL already consumed, including repeats
        /// from earlier c calls.
        /// </summary>
        public string[] Uy() {
            string[] result = this.consumedColumns.c();
            return result;
        }
        
        /// <summary>
        /// Returns the date-range query string, which is set only by the CalendarView branch of s.
        /// </summary>
        public string Us() {
            string result = this.queryString;
            return result;
        }
        
        public bool UQ() {
            bool result = this.isEnabled;
            return result;
        }
        
        public string UO() {
            string result = this.tableName;
            return result;
        }
        
        public JvG UM() {
            JvG result = this.query;
            return result;
        }
        
        public SO cp() {
            SO result = this.q;
            return result;
        }
    }
}
