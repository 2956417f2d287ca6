/*
 * Builds column metadata for a data source's tables and keeps a shared per-column table of
 * operator lists. Wf fills the static operator table, loads the rows from dsu.o into allTables,
 * and indexes them by entity value and by any reference-key pair. SE then walks the pending rows
 * and passes each schema match to a, which may record child columns through AddChildReferences.
 * After that, F emits the recorded child id columns. O and v are thin wrappers over h, which
 * writes one column's values into a QQU and ends with mW. C adjusts its result after base.C runs,
 * and yE adjusts the fetch before base.yE runs.
 */
namespace belmelia {
    using System;
    using System.Data.Common;
    using System.Collections.Generic;
    using System.Linq;

    internal class AHB : AHT, Yl {
        /// <summary>
        /// Rows loaded in Wf. entityIndexes stores positions in this array, so AddChildReferences
        /// and C can index it only after Wf has filled it, and its order must not change.
        /// </summary>
        private vQl[] allTables = null;

        /// <summary>
        /// Order matters: the static operator table is filled first, then the rows are read and
        /// indexed, and h(schemaQuery) runs last, after pendingTables, entityIndexes and
        /// referenceKeys are built.
        /// </summary>
        public void Wf(QQU schemaQuery) {
            InitializeOperators();
            base.D(schemaQuery);
            AUc.q(N);
            try {
                // Every row is queued in pendingTables, and a removes each row once a schema entry
                // matches it.
                allTables = dsu.o(null, null, null, false).w();
                for (int i = 0; i < allTables.Length; ++i) {
                    pendingTables.Add(allTables[i]);
                    // Rows are grouped by entity value. b returns null for an entity not seen yet,
                    // so a new list is made, then position i is appended and the list is stored
                    // back with k. For example, rows 0 and 2 with entity "event" leave "event"
                    // mapped to [0, 2].
                    if (!rH.Le(allTables[i].dE("entity"))) {
                        HBv<int> tmpIntList = entityIndexes.b(allTables[i].dE("entity")) == null ? new HBv<int>() : entityIndexes.b(allTables[i].dE("entity"));
                        (tmpIntList).Add(i);
                        entityIndexes.k(allTables[i].dE("entity"), tmpIntList);
                        // Only rows that passed the entity test get here. The first two elements
                        // of rH.Aq for this value and "->" are kept under the entity; AHM gives
                        // the message entity "mailFolder->parentFolderId". C compares element 1
                        // with onExp.L, and AddChildReferences compares element 0 with a column
                        // name.
                        if (!rH.Le(allTables[i].dE("other:containsReferenceKey"))) {
                            referenceKeys.k(allTables[i].dE("entity"), new string[] {rH.Aq(allTables[i].dE("other:containsReferenceKey"), "->")[0], rH.Aq(allTables[i].dE("other:containsReferenceKey"), "->")[1]});
                        }
                    }
                }
            } catch (Exception ex) {
                // A failure while reading or indexing leaves the indexes partly filled and is
                // rethrown inside Bd with the original exception.
                throw new Bd(ex);
            }
            dss = false;
            dsq = false;
            duy = false;
            duw = false;
            dux = true;
            ((QFF) this).R = false;
            h(schemaQuery);
        }

        /// <summary>
        /// Fills the static table shared by all instances, whichever instance calls Wf first.
        /// operatorsReady is written inside the lock after the k calls; being volatile, it lets
        /// later callers skip the lock once it reads true. The n() == 0 test repeats the guard for
        /// a thread that passed the outer check while another held the lock.
        /// </summary>
        private static void InitializeOperators() {
            if (!operatorsReady) {
                lock (operatorsLock) {
                    if (operators.n() == 0) {
                        // Each key is a table name, a dot and a column name, and each AHr holds a
                        // comma-separated operator list or "NONE".
                        operators.k("Contacts.id", new AHr("=, >=, <="));
                        operators.k("Contacts.changekey", new AHr("NONE"));
                        operators.k("Contacts.businessphones", new AHr("="));
                        operators.k("Contacts.children", new AHr("="));
                        operators.k("Contacts.homephones", new AHr("="));
                        operators.k("Contacts.imaddresses", new AHr("="));
                        operators.k("Contacts.parentfolderid", new AHr("NONE"));
                        operators.k("Contacts.personalnotes", new AHr("NONE"));
                        operators.k("Contacts.title", new AHr("NONE"));
                        operators.k("Contacts.yomicompanyname", new AHr("NONE"));
                        operators.k("Contacts.yomigivenname", new AHr("NONE"));
                        operators.k("Contacts.yomisurname", new AHr("NONE"));
                        operators.k("Contacts.userid", new AHr("=, >=, <="));
                        operators.k("Events.id", new AHr("=, >=, <="));
                        operators.k("Events.changekey", new AHr("NONE"));
                        operators.k("Events.body_contenttype", new AHr("="));
                        operators.k("Events.body_content", new AHr("="));
                        operators.k("Events.bodypreview", new AHr("NONE"));
                        operators.k("Events.isallday", new AHr("="));
                        operators.k("Events.iscancelled", new AHr("="));
                        operators.k("Events.isorganizer", new AHr("="));
                        operators.k("Events.isreminderon", new AHr("NONE"));
                        operators.k("Events.location_displayname", new AHr("="));
                        operators.k("Events.location_locationemailaddress", new AHr("="));
                        operators.k("Events.location_address_street", new AHr("="));
                        operators.k("Events.location_address_city", new AHr("="));
                        operators.k("Events.location_address_state", new AHr("="));
                        operators.k("Events.location_address_countryorregion", new AHr("="));
                        operators.k("Events.location_address_postalcode", new AHr("="));
                        operators.k("Events.location_coordinates_altitude", new AHr("="));
                        operators.k("Events.location_coordinates_latitude", new AHr("="));
                        operators.k("Events.location_coordinates_longitude", new AHr("="));
                        operators.k("Events.location_coordinates_accuracy", new AHr("="));
                        operators.k("Events.location_coordinates_altitudeaccuracy", new AHr("="));
                        operators.k("Events.location_locationuri", new AHr("="));
                        operators.k("Events.location_locationtype", new AHr("="));
                        operators.k("Events.location_uniqueid", new AHr("="));
                        operators.k("Events.location_uniqueidtype", new AHr("="));
                        operators.k("Events.onlinemeetingurl", new AHr("NONE"));
                        operators.k("Events.organizer_emailaddress_address", new AHr("=,"));
                        operators.k("Events.originalendtimezone", new AHr("NONE"));
                        operators.k("Events.originalstart", new AHr("NONE"));
                        operators.k("Events.originalstarttimeZone", new AHr("NONE"));
                        operators.k("Events.recurrence_pattern_type", new AHr("NONE"));
                        operators.k("Events.recurrence_pattern_interval", new AHr("NONE"));
                        operators.k("Events.recurrence_pattern_month", new AHr("NONE"));
                        operators.k("Events.recurrence_pattern_dayofmonth", new AHr("NONE"));
                        operators.k("Events.recurrence_pattern_daysofweek", new AHr("NONE"));
                        operators.k("Events.recurrence_pattern_firstdayofweek", new AHr("NONE"));
                        operators.k("Events.recurrence_pattern_index", new AHr("NONE"));
                        operators.k("Events.recurrence_range_type", new AHr("NONE"));
                        operators.k("Events.recurrence_range_startdate", new AHr("NONE"));
                        operators.k("Events.recurrence_range_enddate", new AHr("NONE"));
                        operators.k("Events.recurrence_range_recurrencetimezone", new AHr("NONE"));
                        operators.k("Events.recurrence_range_numberofoccurrences", new AHr("NONE"));
                        operators.k("Events.reminderminutesbeforestart", new AHr("NONE"));
                        operators.k("Events.responsestatus_response", new AHr("="));
                        operators.k("Events.responsestatus_time", new AHr("="));
                        operators.k("Events.seriesmasterid", new AHr("NONE"));
                        operators.k("Events.type", new AHr("="));
                        operators.k("Events.webLink", new AHr("="));
                        operators.k("Events.groupid", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Events.userid", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Events.importance", new AHr("="));
                        operators.k("Events.onlinemeetingprovider", new AHr("="));
                        operators.k("Events.sensitivity", new AHr("="));
                        operators.k("Events.showas", new AHr("="));
                        operators.k("Groups.id", new AHr("=, >=, <="));
                        operators.k("Groups.etag", new AHr("NONE"));
                        operators.k("Groups.allowexternalsenders", new AHr("NONE"));
                        operators.k("Groups.autosubscribenewmembers", new AHr("NONE"));
                        operators.k("Groups.issubscribedbymail", new AHr("NONE"));
                        operators.k("Groups.unseencount", new AHr("NONE"));
                        operators.k("Groups.isarchived", new AHr("NONE"));
                        operators.k("Groups.hasmemberswithlicenseerrors", new AHr("NONE"));
                        operators.k("Messages.id", new AHr("=, >=, <=, LIKE"));
                        operators.k("Messages.changekey", new AHr("NONE"));
                        operators.k("Messages.bccrecipients", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Messages.body_contenttype", new AHr("="));
                        operators.k("Messages.body_content", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Messages.bodypreview", new AHr("NONE"));
                        operators.k("Messages.ccrecipients", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Messages.isdraft", new AHr("="));
                        operators.k("Messages.isread", new AHr("="));
                        operators.k("Messages.internetmessageheaders", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Messages.parentfolderid", new AHr("=, LIKE"));
                        operators.k("Messages.replyto", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Messages.torecipients", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Messages.uniquebody_contenttype", new AHr("="));
                        operators.k("Messages.uniquebody_content", new AHr("NONE"));
                        operators.k("Messages.weblink", new AHr("NONE"));
                        operators.k("Messages.userid", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Messages.flag_flagstatus", new AHr("="));
                        operators.k("Messages.importance", new AHr("="));
                        operators.k("Messages.inferenceclassification", new AHr("="));
                        operators.k("Users.id", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.deleteddatetime", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.accountenabled", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.city", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.companyname", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.country", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.department", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.givenname", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.jobtitle", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.mail", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.mailnickname", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.mobilephone", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.officelocation", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.onpremisesdomainname", new AHr("NONE"));
                        operators.k("Users.onpremisesimmutableid", new AHr("=, >=, <=, LIKE"));
                        operators.k("Users.onpremisesLastsyncdatetime", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.onpremisessamaccountname", new AHr(">=, <=, LIKE"));
                        operators.k("Users.onpremisessecurityidentifier", new AHr("IS"));
                        operators.k("Users.onpremisessyncenabled", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.onpremisesuserprincipalname", new AHr("=, >=, <=, LIKE"));
                        operators.k("Users.postalcode", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.preferredlanguage", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.state", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.streetaddress", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.surname", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.usertype", new AHr("IS"));
                        operators.k("Users.passwordpolicies", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Users.passwordprofile_password", new AHr("="));
                        operators.k("Users.passwordprofile_forcechangepasswordnextsignin", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("MailFolders.id", new AHr("=, >=, <="));
                        operators.k("MailFolders.childfoldercount", new AHr("NONE"));
                        operators.k("MailFolders.displayname", new AHr("NONE"));
                        operators.k("MailFolders.parentfolderid", new AHr("=, >=, <="));
                        operators.k("MailFolders.totalitemcount", new AHr("=, >=, <="));
                        operators.k("MailFolders.unreaditemcount", new AHr("=, >=, <="));
                        operators.k("CalendarView.body_contenttype", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("CalendarView.importance", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("CalendarView.location_locationtype", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("CalendarView.location_uniqueIdtype", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("CalendarView.onlinemeetingprovider", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("CalendarView.recurrence_pattern_firstdayofweek", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("CalendarView.recurrence_pattern_index", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("CalendarView.recurrence_pattern_type", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("CalendarView.recurrence_range_type", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("CalendarView.responsestatus_response", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("CalendarView.sensitivity", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("CalendarView.showas", new AHr("=, >=, <=, LIKE, IS"));
                        // Only the two CalendarView datetime entries list > alongside >=.
                        operators.k("CalendarView.start_datetime", new AHr("=, >=, >, <="));
                        operators.k("CalendarView.end_datetime", new AHr("=, >=, >, <="));
                        operators.k("CalendarView.type", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Calendars.id", new AHr("=, >=, <=, LIKE, IS"));
                        operators.k("Calendars.allowedonlinemeetingproviders", new AHr("="));
                        operators.k("Calendars.color", new AHr("="));
                        operators.k("Calendars.defaultonlinemeetingprovider", new AHr("="));
                    }
                    operatorsReady = true;
                }
            }
        }

        /// <summary>
        /// Runs the base step, then matches each pending row against the enum entries of
        /// cachedSchema. Child id columns are emitted only after that loop, because p gathers their
        /// names during the a calls inside it.
        /// </summary>
        protected override internal void SE(QGc schema, QQU q) {
            base.SE(schema, q);
            // The loop walks tables, a separate HBv given pendingTables through c, because a
            // removes matched rows from pendingTables with RemoveAt while this loop runs.
            HBv<vQl> tables = new HBv<vQl>();
            tables.c(pendingTables);
            for (int i = 0; i < tables.SW(); ++i) {
                string table = tables.gm(i).dE("entity");
                // Rows whose entity matches "Attachment" under rH.Dm get an extra userId column
                // through O, so it is also marked other:isvalidinwhere.
                if (rH.Dm(table, "Attachment")) {
                    O(dsn, tables.gm(i).Y(), "userId", "Edm.String", "false", "EvdeFen.UserId", true, "");
                }
                // Reads cachedSchema, which only a assigns, rather than the schema argument. For
                // each entry whose B holds "microsoft.graph." plus the entity, the matched QGW
                // goes to a.
                foreach (QzW enumItems in cachedSchema.dyl) {
                    if (enumItems.B.ContainsKey("microsoft.graph." + table)) {
                        QGW containsRef = enumItems.B.b("microsoft.graph." + table);
                        a(cachedSchema, q, tables.gm(i).Y(), containsRef, enumItems, null, table);
                        // dus is cleared after each a call, just as a clears it after each matched
                        // row.
                        dus.Clear();
                    }
                }
            }
            // Runs over allTables, not pendingTables, so rows that a has already removed still get
            // their recorded child columns.
            foreach (vQl tmpTable in allTables) {
                F(tmpTable.Y());
            }
        }

        /// <summary>
        /// Handles a schema entry in one of three ways. An entry whose m is an indexed entity is
        /// applied to every pending row of that entity, and each such row is dropped from
        /// pendingTables. An entry whose m was recorded by q is applied once to tableName and then
        /// unrecorded. Anything else returns at once, before cachedSchema can be set.
        /// </summary>
        protected override internal void a(QGc schema, QQU q, string tableName, QGW containsRef, QzW enumItems, QGN tablePattern, string baseT) {
            if (entityIndexes.ContainsKey(containsRef.m)) {
                for (int i = 0; i < pendingTables.SW(); ++i) {
                    // The rH.Le test on U and the q call repeat for each pending row. q adds a
                    // looked-up column's m to referencedColumns, which feeds the second branch on
                    // a later call.
                    if (!rH.Le(containsRef.U)) {
                        this.q(schema, containsRef.U);
                    }
                    if (containsRef.m.Equals(pendingTables.gm(i).dE("entity"))) {
                        base.a(schema, q, pendingTables.gm(i).Y(), containsRef, enumItems, tablePattern, baseT);
                        // AddChildReferences runs only when rH.DF accepts the row's
                        // other:hasChildTables. AHM passes "true" for every table it registers
                        // except Contacts.
                        if (rH.DF(pendingTables.gm(i).dE("other:hasChildTables"), false)) {
                            AddChildReferences(containsRef);
                        }
                        dus.Clear();
                        // i-- undoes the loop's ++ so the row that moved into slot i is not
                        // skipped. Removing slot 2 of 5 sets i to 1, and the next pass reads the
                        // old slot 3 at index 2.
                        pendingTables.RemoveAt(i--);
                    }
                }
            } else if (referencedColumns.Contains(containsRef.m)) {
                if (!rH.Le(containsRef.U)) {
                    this.q(schema, containsRef.U);
                }
                base.a(schema, q, tableName, containsRef, enumItems, tablePattern, baseT);
                // Removing the name means each name recorded by q drives this branch once.
                referencedColumns.Remove(containsRef.m);
            } else {
                return;
            }
            // Keeps the first schema given to a call that did not return early; SE reads it for
            // its enum lookups.
            if (cachedSchema == null) {
                cachedSchema = schema;
            }
        }

        /// <summary>
        /// For each QGe in column.f, decides whether the entity it names gets an id column that
        /// points back at column.m's table. That entity is the last element rH.Ao returns for pt.L
        /// and '.'. A pt is skipped when its entity is in referenceKeys with element 0 matching
        /// column.m, or has no indexed rows, or is paired with column.m by QTA.c and has only one
        /// row, or has w false.
        /// </summary>
        private void AddChildReferences(QGW column) {
            foreach (QGe pt in column.f) {
                string columnTypeName = rH.Ao(pt.L, '.')[ rH.Ao(pt.L , '.').Length - 1];
                if (!(referenceKeys.ContainsKey(columnTypeName) && rH.Dm(referenceKeys.b(columnTypeName)[0], column.m))) {
                    if (entityIndexes.ContainsKey(columnTypeName) && !(QTA.c(columnTypeName, column.m) && entityIndexes.b(columnTypeName).SW() == 1) && pt.w) {
                        // For "group" and "user", the column is not written here. Each row of the
                        // entity whose name matches pt.t or column.m + pt.t is recorded with p,
                        // and SE's final F pass emits column.m + "Id" on it. With column.m "user"
                        // and pt.t "Events", the names tested are "Events" and "userEvents".
                        if (rH.Dm(column.m, "group") || rH.Dm(column.m, "user")) {
                            using (QOp<int> tmpIntColl = entityIndexes.b(columnTypeName).r()) {
                                while (tmpIntColl.MoveNext()) {
                                    int i = tmpIntColl.get_Current();
                                    if (rH.Dm(this.allTables[i].Y(), pt.t) || rH.Dm(this.allTables[i].Y(), column.m + pt.t)) {
                                        p(allTables[i].Y(), column.m);
                                    }
                                }
                            }
                        } else {
                            // Other entities get the column at once through v, without
                            // other:isvalidinwhere. Its References is the first row of column.m's
                            // entity plus ".Id". That row exists because a calls this method only
                            // when entityIndexes holds column.m.
                            string tableInUse = AUc.k(pt.t, column.m, allTables, entityIndexes.b(columnTypeName));
                            if (rH.Dm(tableInUse, pt.t) || rH.Dm(tableInUse, column.m + pt.t)) {
                                v(dsn, tableInUse, column.m + "Id", "Edm.String", "false", column.m + "Id", true, this.allTables[entityIndexes.b(column.m).gm(0)].Y() + ".Id");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the base build the QzU first. Then, for a reference-key entity whose element 1
        /// matches onExp.L, it points P at the first row of the entity in element 0 plus ".Id" and
        /// flags includeinselect on onExp. Element 0 must be an entity Wf indexed, since b returns
        /// null for any other.
        /// </summary>
        protected override internal QzU C(QGc database, string baseTable, QGW r, QzJ onExp, string constant, string cTable, string cColumn, string sourceT) {
            QzU before = base.C(database, baseTable, r, onExp, constant, cTable, cColumn, sourceT);
            QzU fK;
            if (referenceKeys.ContainsKey(r.m) && rH.Dm(referenceKeys.b(r.m)[1], onExp.L)) {
                before.P = allTables[entityIndexes.b(referenceKeys.b(r.m)[0]).gm(0)].Y() + ".Id";
                onExp.eao.k("includeinselect", "true");
            } 
            return fK = before;
        }

        protected override internal void yE(QzU fetch) {
            // A users fetch that D rejects returns here, without the changes below and without
            // base.yE.
            if (rH.Dm(fetch.b, "users") && !D(fetch)) {
                return;
            }
            // Every entry of fetch.t is copied into dsn under an "other:" prefix, using the keys
            // yC yields while yf holds.
            if (fetch.t != null) {
                QOJ items = fetch.t.b();
                while (items.yf()) {
                    string key = (string) items.yC();
                    dsn.gC("other:" + key, fetch.t.b(key));
                }
            }
            // Filtering is reported as unsupported when the DisableServerSideFiltering option
            // passes rH.DF, or when a Mailfolders fetch has J matching displayName.
            if (rH.DF(dsu.aI("DisableServerSideFiltering"), false) || (rH.Dm(fetch.b, "Mailfolders") && rH.Dm(fetch.J, "displayName"))) {
                dsn.gC("other:supportsfilter", rH.pF(false));
            }
            if (!fetch.M) {
                fetch.dyx = true;
            }
            // Every change above is made before base.yE runs.
            base.yE(fetch);
        }

        /// <summary>
        /// The fifth and sixth arguments land in h's isKey and internalName slots. So the call in F
        /// writes "false" to IsKey and the dotted name to other:internalcolumnname. customReflect
        /// is true, which adds other:isvalidinwhere.
        /// </summary>
        protected internal void O(QQU v, string inf, string rName, string type, string kind, string isKey, bool includeForSelect, string refone) {
            h(v, inf, rName, type, kind, isKey, includeForSelect, null, true, refone, false);
        }

        /// <summary>
        /// Same mapping as O, but customReflect is false, so no other:isvalidinwhere is written.
        /// </summary>
        protected internal void v(QQU vQquery, string info, string rName, string type, string kind, string isKey, bool includeForSelect, string refone) {
            h(vQquery, info, rName, type, kind, isKey, includeForSelect, null, false, refone, false);
        }

        /// <summary>
        /// Writes one column's values through gC and closes the column with mW. isvalidinwhere,
        /// includeinpostdata, reflectvalue and References are written only when their argument
        /// calls for them. IsPseudoColumn is the bool's text, for example "False" for false.
        /// </summary>
        protected internal void h(QQU ox, string inf, string rName, string type, string isKey, string internalName, bool includeForSelect, string traverseTable, bool customReflect, string refone, bool isPseudoColumn) {
            ox.gC("ColumnName", rName);
            ox.gC("other:datasourcedatatype", type);
            // DataTypeName is derived from the same type string through QYp.n and then QFF.c.
            ox.gC("DataTypeName", QFF.c(QYp.n(type)));
            if (customReflect) {
                ox.gC("other:isvalidinwhere", "true");
            }
            ox.gC("IsKey", isKey);
            ox.gC("other:internalcolumnname", internalName);
            if (!rH.Le(traverseTable)) {
                ox.gC("other:includeinpostdata", traverseTable);
            }
            if (includeForSelect) {
                ox.gC("other:reflectvalue", "true");
            }
            if (!rH.Le(refone)) {
                ox.gC("References", refone);
            }
            ox.gC("IsPseudoColumn", isPseudoColumn + "");
            ox.gC("TableName", inf);
            ox.gC("BaseCatalogName", dsu.Iz());
            ox.gC("BaseSchemaName", dsu.aC());
            ox.mW();
        }

        /// <summary>
        /// Looks up d in s.dyl through QFF.HH. A null result records nothing; otherwise the
        /// column's m is queued for a's second branch.
        /// </summary>
        protected internal void q(QGc s, string d) {
            QGW column = QFF.HH(s.dyl, d);
            if (column != null) {
                referencedColumns.Add(column.m);
            }
        }

        /// <summary>
        /// Records cl as a child column of table ple, creating the HBv on the first entry. F reads
        /// these once SE's matching loop is done.
        /// </summary>
        protected internal void p(string ple, string cl) { 
            if (childColumns.ContainsKey(ple)) {
                childColumns.b(ple).Add(cl);
            } else {
                HBv<string> tmps = new HBv<string>();
                tmps.Add(cl);
                childColumns.k(ple, tmps);
            }
        }

        /// <summary>
        /// Emits one column named child + "Id" for each child that p recorded for tbl, through O so
        /// each is marked valid in where. A table with no record gets nothing.
        /// </summary>
        protected internal void F(string tbl) {
            if (childColumns.ContainsKey(tbl)) {
                using (QOp<string> tmpStrColl = childColumns.b(tbl).r()) {
                    while (tmpStrColl.MoveNext()) {
                        string column = tmpStrColl.get_Current();
                        O(dsn, tbl, column + "Id", "Edm.String", "false", "EvdeFen." + column + "Id", true, "");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the shared static table, which stays empty until some instance has run Wf and so
        /// InitializeOperators.
        /// </summary>
        public static vJd<string, AHr> F() { 
            return operators; 
        }
        private QGc cachedSchema = null;
        /// <summary>
        /// Maps an entity value to row positions in allTables, in row order; filled only in Wf.
        /// </summary>
        private vJd<string, HBv<int>> entityIndexes = new vJd<string, HBv<int>>();
        /// <summary>
        /// Column names added by q and removed by a once they are handled.
        /// </summary>
        private HBv<string> referencedColumns = new HBv<string>();
        /// <summary>
        /// Rows a has not matched yet: Wf adds every row, and a removes each row it applies.
        /// </summary>
        private HBv<vQl> pendingTables = new HBv<vQl>();
        /// <summary>
        /// Maps an entity to the two elements taken from its other:containsReferenceKey.
        /// </summary>
        private vJd<string, string[]> referenceKeys = new vJd<string, string[]>();
        /// <summary>
        /// Maps a table name to the child column names from p, which F emits.
        /// </summary>
        private vJd<string, HBv<string>> childColumns = new vJd<string, HBv<string>>();
        public AHB() : base() {}
        /// <summary>
        /// These three statics are shared by every instance, and InitializeOperators guards them.
        /// </summary>
        private static object operatorsLock = new object();
        private static volatile bool operatorsReady = false;
        private static vJd<string, AHr> operators = new vJd<string, AHr>();
    }
}
