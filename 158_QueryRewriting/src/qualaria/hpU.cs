/*
 * Runs LDAP reads and writes for a SQL-style query and follows LDAP referrals from server to
 * server. sc must be called first: it takes engine, connection, query and settings from the
 * context, builds the statement and starts ExecuteAction. Each ExecuteAction round fills one
 * shared request with server, dn, attribute lists or modification entries. It then picks an
 * operation object for Get, Post, Merge or Delete and runs it through context.hG, passing this
 * object as its FJ. Pt handles the returned rows: it splits the DN, expands row-split columns and
 * collects referral URLs, and ExecuteAction calls itself for the next unfollowed referral.
 */
using System;
namespace qualaria
{
	internal class hpU : UI, FJ
	{
		/// <summary>
		/// Set by sc. Used for new rows, for passing rows on with da, and for the separate lookup
		/// in FetchEntry.
		/// </summary>
		protected internal NMr engine;
		protected internal string delimiter;
		protected internal bool supportEnhancedSql;
		/// <summary>
		/// These three lists are filled by LoadColumnFormats from column metadata. rowSplitColumns
		/// are expanded into several rows in Pt. columnSplitPrefixes hold only the part before the
		/// last underscore of split-by-column names. All other columns go to delimitedColumns.
		/// </summary>
		protected internal vdU<string> rowSplitColumns = new vdU<string>();
		protected internal vdU<string> columnSplitPrefixes = new vdU<string>();
		protected internal vdU<string> delimitedColumns = new vdU<string>();
		/// <summary>
		/// Maps lower-cased column names to "UTF8" or "BASE64". RegisterEncoding fills it, and
		/// BuildModifications reads it with the same lower-casing.
		/// </summary>
		protected internal NJb columnEncodings = new NJb();
		/// <summary>
		/// Every referral URL seen so far, in discovery order. The first entry is the starting
		/// server added by ExecuteAction, and the followed flag tells which ones have already been
		/// queried.
		/// </summary>
		protected internal vdU<Referral> referrals = new vdU<Referral>();
		/// <summary>
		/// URL of the referral to query next; null or empty means none is pending. CollectReferrals
		/// sets it and ExecuteAction consumes it.
		/// </summary>
		protected internal string nextReferral = null;
		protected internal bool followReferrals = false;
		/// <summary>
		/// Reset for each entry in Pt. EmitRowCombinations uses it to number the rows it emits in
		/// their Id prefix.
		/// </summary>
		protected internal int rowCounter = 0;
		protected internal NaS settings = null;
		protected internal vtI query = null;
		protected internal SQ connection = null;
		protected internal hpa statement = null;
		protected internal vev queryType = vev.Unknown;
		protected internal bool logEnabled = true;

		public string Pe() 
		{
            string a;
            a = "";
           
            return a;
		}
		/// <summary>
		/// Must run before any other method, since it sets engine, connection, query and settings.
		/// An existing settings object is kept, and settings from the context are merged into it.
		/// The delimiter goes to PrepareStatement, and ExecuteAction then receives settings itself
		/// as its request.
		/// </summary>
		public void sc(NMr context) 
		{
            engine = context;
            connection = (SQ) context.me("connection");
            query = (vtI) engine.me("query");
            bool v1;
            v1 = settings == null;
            if (v1)
            {
                settings = context.de();
            }
			settings.fB(context.dN());
            logEnabled = connection.Kt(az.M);
            supportEnhancedSql = connection.hG("SupportEnhancedSQL", true);
            PrepareStatement(KQ.rr(settings.fu("delimiter"), ";"));
			ExecuteAction(context, settings);
		}
		private void PrepareStatement(string separator) 
		{
            bool v1;
            // With no query, or when query.Y() holds, no statement is built. Only Select, Insert,
            // Update and Delete pass, and the error message uses the action names from
            // ExecuteAction.
            v1 = ((query == null) || query.Y());
            if (!v1)
            {
                queryType = query.g();
                v1 = queryType != vev.Select && queryType != vev.Insert && queryType != vev.Update && queryType != vev.Delete;
                if (v1)
                {
                    throw hpd.I("InvalidStatement", "Only get, post, merge, and delete are valid actions.", new object[0]);
                }
				statement = new hpa(query.M(), new aL(GetColumns()), queryType, separator);
			}
		}
		/// <summary>
		/// Builds and runs one request, then calls itself for the next referral, so a single call
		/// can query several servers. The same request object is passed along, so server, port,
		/// basedn and dn from one round stay unless a later round overwrites them.
		/// </summary>
		protected internal void ExecuteAction(NMr context, NaS request) 
		{
            UI operation;
            string baseDn = "";
            string server = "";
            // Read before this round changes nextReferral. True means the round was started to
            // follow a referral, which later decides whether an error is only logged.
            bool followingReferral = !KQ.kY(nextReferral);
            hpS.q(context, request);
            followReferrals = KQ.Z(request.fu("FollowReferrals"), false);
            string action = request.fu("action");
            // Column formats are loaded once. As soon as any of the three lists has entries, later
            // rounds reuse them.
            if (rowSplitColumns.od() == 0 && columnSplitPrefixes.od() == 0 && delimitedColumns.od() == 0)
            {
                LoadColumnFormats(request);
            }
            delimiter = KQ.rr(request.fu("delimiter"), ";");
            string logFile = request.fu("logfile");
            string next = request.fu("rows@next");

            // rows@next carries a referral URL when this round follows a referral. Without
            // FollowReferrals the URL is only logged and the round ends before any request is
            // sent.
            if (!KQ.kY(next))
            {
                if (!followReferrals)
                {
                    if (!KQ.kY(logFile) && logEnabled)
                    {
                        rL.l(logFile).g(1, KQ.JK("The LDAP server returned the following referral. To follow referrals automatically, set FollowRedirects=TRUE in the connection string. REF: {0}", new string[] { nextReferral }));
                    }
                    return;
                }
                // The lookup finds the entry because Referral.Equals compares URLs. Marking it
                // followed before the request keeps FindUnfollowedReferral from choosing it again.
                int index = referrals.IndexOf(new Referral(nextReferral));
                if (index >= 0)
                {
                    referrals.BQ(index).C(true);
                    nextReferral = "";
                }
                int start;
                if (next.Contains("ldap://"))
                {
                    start = next.IndexOf("ldap://") + 7;
                }
                else if (next.Contains("ldaps://"))
                {
                    start = next.IndexOf("ldaps://") + 8;
                }
                else
                {
                    throw hpd.I("ADO Exception", "The LDAP referral could not be followed.", new object[0]);
                }
                next = NJx.D(next, start);
                int colon = next.IndexOf(":");
                int slash = next.IndexOf("/");
                int space = next.IndexOf(" ");
                int end;
                if (colon >= 0)
                {
                    end = colon;
                }
                else if (slash >= 0)
                {
                    end = slash;
                }
                else if (space >= 0)
                {
                    end = space;
                }
                else
                {
                    end = next.Length;
                }
                request.Bu("server", NJx.I(next, 0, end).Trim());
                if (colon >= 0)
                {
                    if (slash >= 0)
                    {
                        request.Bu("port", NJx.I(next, colon + 1, slash).Trim());
                    }
                    else if (space >= 0)
                    {
                        request.Bu("port", NJx.I(next, colon + 1, space).Trim());
                    }
                    else
                    {
                        request.Bu("port", NJx.D(next, colon + 1).Trim());
                    }
                }
                if (slash >= 0)
                {
                    if (space >= 0)
                    {
                        request.Bu("basedn", NJx.I(next, slash + 1, space).Trim());
                    }
                    else
                    {
                        request.Bu("basedn", NJx.D(next, slash + 1).Trim());
                    }
                }
            }

            if (!KQ.kY(request.fu("server")))
            {
                server = request.fu("server");
                // Each character must pass KQ.kE or KQ.kS, or be one of . - : [ ]. Any other
                // character throws before a request is made.
                for (int n = 0; n < server.Length; n++)
                {
                    char ch = server[n];
                    if (!(KQ.kE(ch) || KQ.kS(ch.ToString()) || ch == '.' || ch == '-' || ch == ':' || ch == '[' || ch == ']'))
                    {
                        throw hpd.I("ADO Exception", "Server name or IP invalid: {0}. You can also use the Port and BaseDN connection properties to specify the LDAP directory.", new object[] { server });
                    }
                }
            }

            if (!KQ.kY(eF.b((vcI) query.M().oe(), "DN")))
            {
                request.Bu("dn", eF.b((vcI) query.M().oe(), "DN"));
            }
            if (!KQ.kY(eF.b((vcI) query.M().oe(), "ID")))
            {
                string id = eF.b((vcI) query.M().oe(), "ID");
                if (id != null && id.IndexOf("|") != -1)
                {
                    id = NJx.D(id, id.IndexOf("|") + 1);
                }
                request.Bu("dn", id);
            }
            else if (KQ.kY(eF.b((vcI) query.M().oe(), "DN")))
            {
                baseDn = hpF.q(KQ.rr(request.fu("baseDN"), ""), request.fu("Server"));
                request.Bu("dn", baseDn);
            }

            if (action.Equals("Get"))
            {
                // T writes sort, filter and size limit into settings, which is this same request
                // on the round started by sc. When statement.l() is false, dn goes back to the
                // base DN, replacing an ID or DN chosen above.
                T();
                if (!statement.l())
                {
                    baseDn = hpF.q(KQ.rr(request.fu("baseDN"), ""), request.fu("Server"));
                    request.Bu("dn", baseDn);
                }
                // A filter criterion is used directly here; T only sets the statement's filter
                // when this criterion is empty.
                string filter = eF.b((vcI) query.M().oe(), "filter");
                if (!KQ.kY(filter))
                {
                    request.Bu("filter", filter);
                }
                vcQ<vcF> selected = query.M().ov();
                // These five list keys go through fW before any new # entries are added in this
                // round. Each selected column then adds a limitAttributes# entry and a matching
                // pushDataFormat#/pushDataFormatCol# pair: HASH for row-split, BYCOLUMN for a
                // split prefix, DELIMITED otherwise. A "*" hands everything over to
                // AddAllAttributes and ends the loop, so columns listed after it add nothing here.
                request.fW("limitAttributes");
                request.fW("pushDataFormat");
                request.fW("pushDataFormatCol");
                request.fW("encodingCol");
                request.fW("encodingType");
                for (int n = 0; n < selected.E(); n++)
                {
                    string name = selected.R(n).l().Trim();
                    if (NJx.g(name, "*"))
                    {
                        AddAllAttributes(request);
                        break;
                    }
                    request.Bu("limitAttributes#", name);
                    if (ContainsName(rowSplitColumns, name))
                    {
                        request.Bu("pushDataFormat#", "HASH");
                        request.Bu("pushDataFormatCol#", name);
                    }
                    else if (ContainsName(columnSplitPrefixes, name))
                    {
                        request.Bu("pushDataFormat#", "BYCOLUMN");
                        request.Bu("pushDataFormatCol#", name);
                    }
                    else
                    {
                        request.Bu("pushDataFormat#", "DELIMITED");
                        request.Bu("pushDataFormatCol#", name);
                    }
                }
                // Every registered encoding is sent as an encodingCol#/encodingType# pair,
                // whatever columns were selected.
                NFI encodings = columnEncodings.O();
                while (encodings.xr())
                {
                    string column = (string) encodings.xx();
                    request.Bu("encodingCol#", column);
                    request.Bu("encodingType#", (string) columnEncodings.q(column));
                }
                operation = new hpt();
            }
            else if (action.Equals("Post"))
            {
                // The values from statement.w become ADD modifications, which hpr then runs.
                vdU<hpa.IB> values = statement.w(request);
                BuildModifications(request, "ADD", values);
                operation = new hpr();
            }
            else if (action.Equals("Merge"))
            {
                // An ID criterion is required. If KQ.b finds "rdn" among the changed columns, it
                // must be the only change: the first value becomes newrdn and hpG runs the rename.
                // Otherwise every value becomes a REPLACE modification run by hpL.
                if (KQ.kY(eF.b((vcI) query.M().oe(), "ID")))
                {
                    throw hpd.I("ADO Exception", "You must specify the Id of the item you wish to modify.", new object[0]);
                }
                vdU<hpa.IB> values = statement.q();
                vcQ<string> changed = query.Mu().X();
                if (changed != null && KQ.b(changed.A(typeof(string[])), "rdn", true))
                {
                    if (changed.Count > 1)
                    {
                        throw hpd.I("ADO Exception", "When modifying the RDN, other attributes cannot be updated.", new object[0]);
                    }
                    string newRdn = KQ.rr(values.BQ(0).X, null);
                    request.Bu("newrdn", newRdn);
                    operation = new hpG();
                }
                else
                {
                    BuildModifications(request, "REPLACE", values);
                    operation = new hpL();
                }
            }
            else if (action.Equals("Delete"))
            {
                if (KQ.kY(eF.b((vcI) query.M().oe(), "ID")))
                {
                    throw hpd.I("ADO Exception", "You must specify the Id of the entry you wish to delete.", new object[0]);
                }
                operation = new hpx();
            }
            else
            {
                throw hpd.I("ADO Exception", "Only get, post, merge, and delete are valid actions.", new object[0]);
            }

            if (referrals.od() == 0)
            {
                string sslMode = connection.hG("UseSSL", false) ? "EXPLICIT" : "NONE";
                request.Bu("SSLMode", sslMode);
                string port = request.fu("port");
                bool secure = (!KQ.kY(port) && port.Equals("636")) || sslMode.Equals("EXPLICIT");
                Referral initial = new Referral(string.Concat("ldap", secure ? "s" : "", "://", server, "/", baseDn));
                initial.C(true);
                referrals.Add(initial);
            }

            try
            {
                context.hG(operation, request, (FJ) this, context.de());
            }
            catch (re ex)
            {
                string message = ex.w();
                if (message.StartsWith("Timeout"))
                {
                    throw;
                }
                if (followingReferral)
                {
                    nextReferral = "";
                    if (!KQ.kY(logFile) && logEnabled)
                    {
                        rL.l(logFile).g(1, KQ.JK("Error following referral: {0}", new string[] { KQ.tW(ex) }));
                    }
                }
                else
                {
                    if (!supportEnhancedSql || !(operation is hpt))
                    {
                        throw;
                    }
                    if (message.StartsWith("LDAP Code: 49") || message.StartsWith("LDAP Code: 52"))
                    {
                        throw;
                    }
                    if (message.Contains("A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")
                        || message.Contains("No connection could be made because the target machine actively refused it")
                        || message.Contains("Connection refused")
                        || message.Contains("A socket operation was attempted to an unreachable network")
                        || message.Contains("No such host is known")
                        || message.Contains("System error:"))
                    {
                        throw;
                    }
                    if (message.Contains("The server requires binds to turn on integrity checking if SSL\\TLS are not already active on the connection"))
                    {
                        throw;
                    }
                    if (!KQ.kY(logFile) && logEnabled)
                    {
                        rL.l(logFile).g(1, KQ.JK("Error when executing query: {0}", new string[] { KQ.tW(ex) }));
                    }
                    return;
                }
            }

            // With a log file and a Verbosity above 3, the URL and followed flag of every known
            // referral are logged after each round.
            if (!KQ.kY(logFile) && KQ.U(request.fu("Verbosity"), 1) > 3)
            {
                NJc status = new NJc();
                NJN<Referral> items = referrals.p();
                try
                {
                    while (items.MoveNext())
                    {
                        Referral referral = items.Current;
                        status.fv(string.Concat(new object[] { "URL: ", referral.O(), "  -  IsFollowed: ", referral.b(), "\r\n" }));
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable) items).Dispose();
                    }
                }
                rL.l(logFile).g(4, KQ.JK("Referral status: \r\n{0}", new string[] { status.ToString() }));
            }

            // Recursion does the referral chasing. A referral Pt found in this round goes first;
            // otherwise the first unfollowed one in the list does. Each round marks its URL
            // followed, so the chain ends when all listed URLs are followed, or at the first round
            // that returns early because FollowReferrals is off.
            if (!KQ.kY(nextReferral))
            {
                request.Bu("rows@next", nextReferral);
                ExecuteAction(context, request);
            }
            else
            {
                int pending = FindUnfollowedReferral();
                if (pending >= 0)
                {
                    nextReferral = referrals.BQ(pending).O();
                    request.Bu("rows@next", nextReferral);
                    ExecuteAction(context, request);
                }
            }
        }
        /// <summary>
        /// statement.S gets the enhanced-SQL flag first. Then the statement's sort attributes are
        /// copied into settings, and its filter too when no filter criterion exists. SizeLimit is
        /// set only for a positive query limit when statement.k() is false.
        /// </summary>
        public void T() 
		{
            int limit = query.A().O();
            string filter = eF.b((vcI) query.M().oe(), "filter");
            statement.S(supportEnhancedSql);
            if (!KQ.kY(statement.D()))
            {
                settings.Bu("sortattributes", statement.D());
            }
            if (KQ.kY(filter) && !KQ.kY(statement.X()))
            {
                settings.Bu("filter", statement.X());
            }
            if (!statement.k() && limit > 0)
            {
                settings.Bu("SizeLimit", limit.ToString());
            }
		}
		public void Pt(NaS row) 
		{
            bool v;
            v = KQ.kY(row.fu("@affectedrows"));
            if (!v)
            {
                engine.WW("@affectedrows", row.fu("@affectedrows"));
                engine.da();
                return;
            }
            string dn = KQ.rr(row.fu("dn"), "");
            if (KQ.kY(dn) && !KQ.kY(row.fu("referral:Exception")))
            {
                CollectReferrals(row);
                return;
            }
            string rdn = "";
            string baseDn = "";
            // The DN is split at the first unescaped comma. For "cn=a,dc=x,dc=y", rdn is "cn=a"
            // and baseDN is "dc=x,dc=y". A DN without a comma becomes the rdn, with an empty
            // baseDN.
            if (dn.Contains(","))
            {
                string[] parts = SplitDn(dn);
                rdn = parts[0];
                baseDn = parts[1];
            }
            else
            {
                rdn = dn;
            }
            row.Bu("baseDN", baseDn);
            row.Bu("rdn", rdn);
            row.Bu("DN", dn);
            // A row that has both a DN and a referral exception also gets rows@next set to the
            // pending referral.
            if (!KQ.kY(row.fu("referral:Exception")))
            {
                CollectReferrals(row);
                row.Bu("rows@next", nextReferral);
            }
            if (KQ.kY(dn))
            {
                return;
            }
            // Without row-split columns each entry is one row with Id "1|dn". With them, the value
            // count of each row-split column decides: if all are zero, the entry is still one row;
            // otherwise EmitRowCombinations writes one row for each combination of values.
            if (rowSplitColumns.od() <= 0)
            {
                row.Bu("Id", "1|" + row.fu("DN"));
                KQ.FE(row, engine.di(), false);
                engine.da();
                return;
            }
            vdU<int> counts = new vdU<int>();
            bool allEmpty = true;
            for (int r = 0; r < rowSplitColumns.od(); r++)
            {
                counts.Add(row.fs(rowSplitColumns.BQ(r)));
                if (counts.BQ(r) > 0)
                {
                    allEmpty = false;
                }
            }
            if (allEmpty)
            {
                row.Bu("Id", "1|" + row.fu("DN"));
                KQ.FE(row, engine.di(), false);
                engine.da();
            }
            else
            {
                vdU<int> positions = new vdU<int>();
                for (int r = 0; r < rowSplitColumns.od(); r++)
                {
                    positions.Add(0);
                }
                // The entry is copied into source, so the combinations can read every value while
                // new rows come from engine.di().
                NaS source = engine.de();
                KQ.FE(row, source, false);
                rowCounter = 0;
                EmitRowCombinations(source, rowSplitColumns, positions, counts, 0);
            }
		}
		/// <summary>
		/// Works like an odometer over positions. Each level loops through the values of its
		/// column, and the last level emits a row. A column with no values still takes one pass at
		/// position 0, so it does not wipe out the other combinations. Counts 2 and 3 give 6 rows,
		/// (0,0),(0,1),(0,2),(1,0),(1,1),(1,2), with Ids 1|dn to 6|dn.
		/// </summary>
		private void EmitRowCombinations(NaS source, vdU<string> columns, vdU<int> positions, vdU<int> counts, int depth) 
		{
            if (depth >= positions.od())
            {
                return;
            }
            // level is the column this call handles. depth now names the next column, so depth ==
            // positions.od() marks the last one.
            int level = depth;
            depth++;
            for (int p = 0; p < counts.BQ(level) || p == 0; p++)
            {
                positions.E(level, p);
                if (depth == positions.od())
                {
                    NaS row = engine.di();
                    KQ.FE(source, row, false);
                    for (int s = 0; s < positions.od(); s++)
                    {
                        row.Bu(columns.BQ(s), source.BL(columns.BQ(s), positions.BQ(s)));
                    }
                    rowCounter++;
                    row.Bu("Id", string.Concat(rowCounter, "|", source.fu("dn")));
                    engine.da();
                }
                else
                {
                    EmitRowCombinations(source, columns, positions, counts, depth);
                }
            }
		}
		/// <summary>
		/// Returns the index of the first referral not yet followed, or -1. List order means
		/// referrals are tried in the order they were found.
		/// </summary>
		private int FindUnfollowedReferral() 
		{
            for (int a = 0; a < referrals.od(); a++)
            {
                if (!referrals.BQ(a).b())
                {
                    return a;
                }
            }
            return -1;
		}
		private void CollectReferrals(NaS row) 
		{
            int count = row.fs("referral:urls");
            if (count == 0)
            {
                string[] lines = KQ.Fd(row.fu("referral:exception"), true, "\n");
                foreach (string line in lines)
                {
                    if (line.IndexOf("ldap://") > -1 || line.IndexOf("ldaps://") > -1)
                    {
                        AddReferral(line);
                    }
                }
            }
            else
            {
                for (int m = 0; m < count; m++)
                {
                    AddReferral(row.BL("referral:urls", m));
                }
            }
            // Afterwards nextReferral is the first unfollowed referral, or empty when every listed
            // one is followed. An empty list leaves it unchanged.
            for (int m = 0; m < referrals.od(); m++)
            {
                if (!referrals.BQ(m).b())
                {
                    nextReferral = referrals.BQ(m).O();
                    return;
                }
                nextReferral = "";
            }
		}
		private void AddReferral(string url) 
		{
            Referral d = new Referral(url);
            // Duplicates are detected through Referral.Equals, which compares URLs, so the same
            // referral is queued only once.
            bool f = referrals.Contains(d);
            if (!f)
            {
                referrals.Add(d);
            }
		}
		/// <summary>
		/// Turns column/value pairs into parallel # entries on the request: attrModOp, attrType,
		/// attrEncoding, attrValue and pushDataFormat. Ordinary columns send one entry per part
		/// from KQ.re with the delimiter, with attrType only on the first part and "" on the rest.
		/// Split-by-column values such as phone_1 and phone_2 are gathered by base name in indexed
		/// and written at the end.
		/// </summary>
		private void BuildModifications(NaS request, string operation, vdU<hpa.IB> values) 
		{
            NaS indexed = engine.de();
            NaS existing = null;
            for (int o = 0; o < values.od(); o++)
            {
                string column = values.BQ(o).r.S();
                string value = values.BQ(o).X;
                string baseName = hpF.X(column);
                // ADD skips an empty value. For REPLACE the value becomes "", and the current
                // entry is fetched once so the code below can tell whether there is anything to
                // delete.
                if (KQ.kY(value))
                {
                    if (operation.Equals("ADD"))
                    {
                        continue;
                    }
                    value = "";
                    if (existing == null)
                    {
                        existing = FetchEntry(eF.b((vcI) query.M().oe(), "ID"));
                    }
                }
                // Pt builds ID, RDN and BaseDN from the DN, so they are never sent as attributes.
                if (NJx.g(baseName, "ID") || NJx.g(baseName, "RDN") || NJx.g(baseName, "BaseDN"))
                {
                    continue;
                }
                if (ContainsName(columnSplitPrefixes, baseName))
                {
                    // For REPLACE, the entry's current values for the base name are loaded first,
                    // once per base name, so setting phone_2 keeps phone_1. The new value then
                    // goes to index hpF.C(column) - 1, so phone_2 goes to index 1.
                    if (indexed.fs(baseName) <= 0 && NJx.g(operation, "REPLACE"))
                    {
                        if (existing == null)
                        {
                            existing = FetchEntry(eF.b((vcI) query.M().oe(), "ID"));
                        }
                        for (int u = 0; u < existing.fs(baseName); u++)
                        {
                            indexed.Le(baseName, existing.BL(baseName, u), u);
                        }
                    }
                    indexed.Le(baseName, value, hpF.C(column) - 1);
                }
                else
                {
                    string[] parts = KQ.re(value, delimiter);
                    bool first = true;
                    foreach (string part in parts)
                    {
                        // Under REPLACE, an empty value becomes DELETE when the entry has that
                        // attribute and is skipped when it doesn't; non-empty values use REPLACE.
                        // ADD passes its operation through unchanged.
                        if (NJx.g(operation, "REPLACE"))
                        {
                            if (KQ.kY(value))
                            {
                                if (existing == null || KQ.kY(existing.fu(column)))
                                {
                                    continue;
                                }
                                request.Bu("attrModOp#", "DELETE");
                            }
                            else
                            {
                                request.Bu("attrModOp#", "REPLACE");
                            }
                        }
                        else
                        {
                            request.Bu("attrModOp#", operation);
                        }
                        if (first)
                        {
                            request.Bu("attrType#", column);
                            first = false;
                        }
                        else
                        {
                            request.Bu("attrType#", "");
                        }
                        request.Bu("attrEncoding#", (string) columnEncodings.q(column.ToLower()));
                        request.Bu("attrValue#", part);
                        if (ContainsName(rowSplitColumns, column))
                        {
                            request.Bu("pushDataFormat#", "HASH");
                        }
                        else if (ContainsName(columnSplitPrefixes, column))
                        {
                            request.Bu("pushDataFormat#", "BYCOLUMN");
                        }
                        else
                        {
                            request.Bu("pushDataFormat#", "DELIMITED");
                        }
                    }
                }
            }
            // The gathered split-by-column values are written last, with attrType only on the
            // first value of each base name and the caller's operation on all of them.
            string[] names = indexed.xL();
            foreach (string name in names)
            {
                for (int u = 0; u < indexed.fs(name); u++)
                {
                    if (u == 0)
                    {
                        request.Bu("attrType#", name);
                    }
                    else
                    {
                        request.Bu("attrType#", "");
                    }
                    request.Bu("attrEncoding#", (string) columnEncodings.q(name.ToLower()));
                    request.Bu("attrValue#", indexed.BL(name, u));
                    request.Bu("attrModOp#", operation);
                    if (ContainsName(rowSplitColumns, name))
                    {
                        request.Bu("pushDataFormat#", "HASH");
                    }
                    else if (ContainsName(columnSplitPrefixes, name))
                    {
                        request.Bu("pushDataFormat#", "BYCOLUMN");
                    }
                    else
                    {
                        request.Bu("pushDataFormat#", "DELIMITED");
                    }
                }
            }
            // Here existing is only loaded if some value was empty, so for REPLACE it is fetched
            // when still missing. For ADD a missing entry counts as no rows affected.
            if (request.fs("attrType") == 0)
            {
                if (existing == null && NJx.g(operation, "REPLACE"))
                {
                    existing = FetchEntry(eF.b((vcI) query.M().oe(), "ID"));
                }
                // FetchEntry throws for a missing entry, so existing is null here only for ADD. A
                // REPLACE with nothing to send still reports one affected row.
                if (existing == null || KQ.kY(existing.fu("dn")))
                {
                    request.Bu("EmptyUpdateBehavior", "NOROWSAFFECTED");
                }
                else
                {
                    request.Bu("EmptyUpdateBehavior", "ONEROWSAFFECTED");
                }
            }
		}
		/// <summary>
		/// Runs hpt, the operation Get uses, with scope BASEOBJECT on one DN after cutting an "n|"
		/// Id prefix, and returns the first row. It throws when nothing comes back. It builds its
		/// own settings through engine.de() and hpS.q, so the caller's request is not touched.
		/// </summary>
		private NaS FetchEntry(string id) 
		{
            bool o = id == null || id.IndexOf("|") == -1;
            if (!o)
            {
                id = NJx.D(id, id.IndexOf("|") + 1);
            }
            NaS d = engine.de();
            hpS.q(engine, d);
            d.Bu("dn", id);
            d.Bu("scope", "BASEOBJECT");
            NaS[] f = engine.WK((UI) new hpt(), d);
            if (f.Length <= 0)
            {
                throw hpd.I("LDAP ADO Exception", "The distinguished name {0} does not exist on the LDAP server.", new object[] { d.fu("dn") });
            }
            NaS i = f[0];
            return i;
		}
		/// <summary>
		/// Expands "*", or names that match exactly, against the table's columns, skipping
		/// pseudo-columns. A column whose lower-cased name starts with a split prefix plus "_" is
		/// stored under that prefix, so Phone_1 and Phone_2 add "phone" to attributes instead of
		/// themselves. Each name also adds pushDataFormat# and pushDataFormatCol# entries. At the
		/// end, every value in attributes becomes a limitAttributes# entry.
		/// </summary>
		private void AddAllAttributes(NaS request) 
		{
            vaU[] columns = GetColumns();
            vcQ<vcF> selected = query.M().ov();
            vdU<string> names = new vdU<string>();
            vcU<vcF> selectedItems = selected.V();
            try
            {
                while (selectedItems.MoveNext())
                {
                    string selectedName = selectedItems.Current.l().Trim();
                    foreach (vaU column in columns)
                    {
                        string name = column.S();
                        if (KQ.Z(column.Qj("IsPseudoColumn"), false))
                        {
                            continue;
                        }
                        if (NJx.g(selectedName, "*") || NJx.g(selectedName, name))
                        {
                            names.Add(name);
                        }
                    }
                }
            }
            finally
            {
                if (selectedItems != null)
                {
                    ((IDisposable) selectedItems).Dispose();
                }
            }
            NxQ<string, string> attributes = new NxQ<string, string>();
            NJN<string> nameItems = names.p();
            try
            {
                while (nameItems.MoveNext())
                {
                    string name = nameItems.Current;
                    bool matched = false;
                    NJN<string> prefixItems = columnSplitPrefixes.p();
                    try
                    {
                        while (prefixItems.MoveNext())
                        {
                            string prefix = prefixItems.Current;
                            if (name.ToLower().StartsWith(string.Concat(prefix.ToLower(), "_")))
                            {
                                attributes.E(prefix, prefix);
                                request.Bu("pushDataFormat#", "BYCOLUMN");
                                request.Bu("pushDataFormatCol#", prefix);
                                matched = true;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (prefixItems != null)
                        {
                            ((IDisposable) prefixItems).Dispose();
                        }
                    }
                    if (!matched)
                    {
                        attributes.E(name, name);
                    }
                    if (ContainsName(rowSplitColumns, name))
                    {
                        request.Bu("pushDataFormat#", "HASH");
                        request.Bu("pushDataFormatCol#", name);
                    }
                    else
                    {
                        request.Bu("pushDataFormat#", "DELIMITED");
                        request.Bu("pushDataFormatCol#", name);
                    }
                }
            }
            finally
            {
                if (nameItems != null)
                {
                    ((IDisposable) nameItems).Dispose();
                }
            }
            NFI keys = attributes.b();
            while (keys.xr())
            {
                request.Bu("limitAttributes#", attributes.b((string) keys.xx()));
            }
		}
		protected internal vaU[] GetColumns() 
		{
            // Gets the column metadata for the queried table through the connection, using three
            // values from query.M().oi().
            vSx a = query.M().oi();
            vaU[] d = eF.C((Ga) connection, a.w(), a.l(), a.S());
            return d;
		}
		/// <summary>
		/// Sorts each column by its other:dataFormat property into splitDataByRow, splitDataByCol,
		/// or delimited for anything else, and registers its other:encoding. For splitDataByCol
		/// only the part before the last underscore is kept, so phone_1 registers "phone".
		/// </summary>
		private void LoadColumnFormats(NaS request) 
		{
            vaU[] columns = GetColumns();
            foreach (vaU column in columns)
            {
                string format = KQ.rr(column.Qj("other:dataFormat"), "delimitedData");
                string name = column.S();
                string encoding = KQ.rr(column.Qj("other:encoding"), "UTF8");
                if (NJx.g(format, "splitDataByRow"))
                {
                    rowSplitColumns.Add(name);
                    RegisterEncoding(encoding, name);
                }
                else if (NJx.g(format, "splitDataByCol"))
                {
                    columnSplitPrefixes.Add(NJx.I(name, 0, name.LastIndexOf("_")));
                    RegisterEncoding(encoding, NJx.I(name, 0, name.LastIndexOf("_")));
                }
                else
                {
                    delimitedColumns.Add(name);
                    RegisterEncoding(encoding, name);
                }
            }
		}
		/// <summary>
		/// Accepts only utf8 or base64, compared with NJx.g, and stores the upper-case form under
		/// the lower-cased column name. Any other value throws, which stops LoadColumnFormats.
		/// </summary>
		private void RegisterEncoding(string encoding, string column) 
		{
			if (NJx.g(encoding, "utf8")) {
				columnEncodings.F(column.ToLower(), "UTF8");
			} else {
				if (NJx.g(encoding, "base64")) {
					columnEncodings.F(column.ToLower(), "BASE64");
				} else {
					throw hpd.I("Invalid Encoding", "Invalid encoding ' {0} ' specified for column ' {1} '.", new object[] { encoding, column });
				}
			}
		}
		/// <summary>
		/// Scans the list in order with NJx.g, the same comparison used for column names elsewhere
		/// in this class.
		/// </summary>
		private bool ContainsName(vdU<string> list, string name) 
		{
            for (int f = 0; f < list.od(); f++) {
                string i = list.BQ(f);
                if (NJx.g(i, name))
                {
                    return true;
                }
            }
            return false;
		}
		/// <summary>
		/// Splits at the first comma that is not escaped with a backslash. An escaped character is
		/// kept together with its backslash, so for "cn=a\,b,dc=x" the result is "cn=a\,b" and
		/// "dc=x".
		/// </summary>
		private string[] SplitDn(string dn) 
		{
            char[] d = dn.ToCharArray();
            NJc f = new NJc();
            int i = 0;
            for (; i < d.Length; i++)
            {
                char m = d[i];
                if (m == ',')
                {
                    break;
                }
                if (m == '\\')
                {
                    f.fv(m);
                    i++;
                    if (i < d.Length)
                    {
                        f.fv(d[i]);
                    }
                } else {
                    f.fv(m);
                }
            }
            string[] r = new string[2];
            r[0] = f.ToString();
            // Math.Min keeps the start inside the string when no comma was found, or when a
            // trailing backslash pushed i past the end. In both cases the second part is empty.
            r[1] = NJx.D(dn, Math.Min(i + 1, d.Length));
            return r;
		}
		public hpU() 
		{
		}
	}
}
