namespace melneLix
{
    using System;
    using System.Data.Common;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Runs one request against the directory server and, when referrals come back, runs it again
    /// against each referral not yet followed.
    /// </summary>
    class Lxa : Hy, qa
    {
        protected internal LTv mlog;
        protected internal string delimiter;
        protected internal LCo<string> hashColumns = new LCo<string>();
        protected internal LCo<string> byColumnColumns = new LCo<string>();
        protected internal LCo<string> delimitedColumns = new LCo<string>();
        protected internal LCq encodings = new LCq();
        /// <summary>
        /// Every server already contacted or queued is listed here, and the followed flag on each
        /// entry is what ends the recursion in E.
        /// </summary>
        protected internal LCo<Lxe> referrals = new LCo<Lxe>();
        protected internal string nextReferral = null;
        protected internal bool followReferrals = false;
        /// <summary>
        /// Counts the rows written for the current entry and is restarted for each entry, so each
        /// Id is numbered from one.
        /// </summary>
        protected internal int rowCount = 0;

        public string mb()
        {
            Lvy xmlbuf = new Lvy();

            xmlbuf.VS("<rsb:info" +
                    "                     desc='Performs the desired procedure, after first setting up the connection.'>");
            xmlbuf.VS("<input name='*'" +
                    "               desc='Inputs may vary for various operations.' />");
            xmlbuf.VS("<output name='id'" +
                    "             desc='Id of the returned entity.' />");
            xmlbuf.VS("<output name='*'" +
                    "              desc='Entities may be returned with many values.' />");
            xmlbuf.VS("</rsb:info>");
            string returnVal = xmlbuf.ToString();
            return returnVal;
        }

        public void WJ(LTv logger)
        {
            this.mlog = logger;
            Lug myConnection = logger.Om();
            // Works on a copy of the caller's connection, so the referral rewrites below never
            // alter the original.
            myConnection.CopyFrom(logger.OJ());

            this.E(logger, myConnection);
        }

        /// <summary>
        /// Recursive: the method calls itself once for each referral it follows, reusing the same
        /// connection and instance state.
        /// </summary>
        protected internal void E(LTv logger, Lug myConnection)
        {
            Hy dialect;
            string action;
            string tmpReferer = "";
            string dn = "";

            Lxw.u(logger, myConnection);

            // FollowReferrals defaults to false; the log message below names FollowRedirects, not
            // this key.
            this.followReferrals = Lfg.o(myConnection.GetAttr("FollowReferrals"), false);

            action = myConnection.GetAttr("action");

            // Set up the string delimiter.  This splits column values
            // that contain multiple values (i.e., multivalued attributes).

            this.hashColumns = new LCo<string>();
            this.byColumnColumns = new LCo<string>();
            this.delimitedColumns = new LCo<string>();
            this.LoadColumnFormats(myConnection);

            // Multi-valued inputs are split on this delimiter, which defaults to a semicolon.
            this.delimiter = Lfg.u(myConnection.GetAttr("delimiter"), ";");

            // First see if there is a referral on the connection.  Referrals
            // supercede any server or ID values in the connection.  This code
            // extracts out the new server and base DN from the referral url and
            // places them in the connection.

            String newRef = myConnection.GetAttr("rows@next");

            // A rows@next value means this pass is handling a referral rather than the first
            // request.
            if (!Lfg.YB(newRef))
            {
                // When referrals are not followed, the referral is only logged, and only if a log
                // file is set, and nothing is run.
                if (!this.followReferrals)
                {
                    LDD connItems = (LDD)logger.OT("language.service");
                    Lug xformInfo = connItems.On("_connection");
                    string logFile = xformInfo.GetAttr("logfile");

                    if (!Lfg.YB(logFile))
                    {
                        LyH.v(logFile).c(1, Lfg.fh("The LDAP server returned the following referral. " + "To follow referrals automatically, set FollowRedirects=TRUE in the connection string. " + "REF: {0}", this.nextReferral));
                    }

                    return;
                }
                else
                {
                    // Mark the referral as followed in the referral list.

                    Lxe myref = new Lxe(this.nextReferral);
                    // Marking the referral as followed before running it keeps it from being
                    // chosen again if it fails.
                    int idx = this.referrals.IndexOf(myref);

                    if (idx >= 0)
                    {
                        this.referrals.M(idx).f(true);
                    }

                    int dnIdx = 0;
                    int endCut = 0;

                    if (newRef.Contains("ldap://"))
                    {
                        dnIdx = newRef.IndexOf("ldap://") + 7;
                    }
                    else if (newRef.Contains("ldaps://"))
                    {
                        dnIdx = newRef.IndexOf("ldaps://") + 8;
                    }
                    else
                    {
                        throw Lxr.B("LDAP ADO Exception", "The LDAP "
                         + "referral could not be followed.");
                    }

                    // Remove 'ldap://' or 'ldaps://'
                    newRef = newRef.Substring(dnIdx);

                    // A colon, a slash and a space mark the ends of host, port and base DN.
                    // Example: host:389/dc=x gives server host, port 389 and basedn dc=x.
                    int dnIdx2 = newRef.IndexOf(":");
                    int dnIdx3 = newRef.IndexOf("/");
                    int dnIdx4 = newRef.IndexOf(" ");

                    // The host ends at the first of these markers in the order colon, slash,
                    // space, or else at the end of the string.
                    if (dnIdx2 >= 0)
                    {
                        endCut = dnIdx2;
                    }
                    else if (dnIdx3 >= 0)
                    {
                        endCut = newRef.IndexOf("/");
                    }
                    else if (dnIdx4 >= 0)
                    {
                        endCut = dnIdx4;
                    }
                    else
                    {
                        endCut = newRef.Length;
                    }

                    myConnection.SetAttr("server", newRef.Substring(0, endCut).Trim());

                    if (dnIdx2 >= 0)
                    {
                        if (dnIdx3 >= 0)
                        {
                            myConnection.SetAttr("port", LvS.B(newRef, dnIdx2 + 1, dnIdx3).Trim());
                        }
                        else if (dnIdx4 >= 0)
                        {
                            myConnection.SetAttr("port", LvS.B(newRef, dnIdx2 + 1, dnIdx4).Trim());
                        }
                        else
                        {
                            myConnection.SetAttr("port", newRef.Substring(dnIdx2 + 1).Trim());
                        }
                    }

                    // The base DN runs from the slash to the first space, or to the end of the
                    // string when there is no space.
                    if (dnIdx3 >= 0)
                    {
                        if (dnIdx4 >= 0)
                        {
                            myConnection.SetAttr("basedn", LvS.B(newRef, dnIdx3 + 1, dnIdx4).Trim());
                        }
                        else
                        {
                            myConnection.SetAttr("basedn", newRef.Substring(dnIdx3 + 1).Trim());
                        }
                    }
                }
            }

            // Verify the server is proper.  This is tough to do in the presence
            // of dns and ipv6, but we will do the best we can. Valid characters
            // are alphanumeric, ':', '.' and '-'.  Note we really can't tell here
            // if the server supports ipv6, so presume that we can get an ipv6 url.

            if (!Lfg.YB(myConnection.GetAttr("server")))
            {

                // tmpReferer is set only when a server is present, and it later becomes the host
                // of the implicit first referral.
                tmpReferer = myConnection.GetAttr("server");

                for (int pos = 0; pos < tmpReferer.Length; pos++)
                {
                    char ch = tmpReferer[pos];

                    // Only letters or digits, dots and hyphens pass this check; anything else
                    // stops the request.
                    if (!(Lfg.Yq(ch) || Lfg.nZ(ch.ToString())
                          || ch == '.' || ch == '-'))
                    {
                        throw Lxr.B("LDAP ADO Exception", "Server name or IP invalid: {0}. " + "You can also use the Port and BaseDN connection properties to specify " + "the LDAP directory.", tmpReferer);
                    }
                }
            }

            // Set up the distinguished name for the LDAP operation. First,
            // if an ID is specified, use that in preference over all.
            if (!Lfg.YB(myConnection.GetAttr("ID")))
            {
                string guidValue = myConnection.GetAttr("ID");

                // An ID has the form row|dn, as produced by Wq and CreateRows, so the part after
                // the first bar is the dn.
                if (guidValue != null && guidValue.IndexOf("|") != -1)
                {
                    guidValue = guidValue.Substring(guidValue.IndexOf("|") + 1);
                }

                myConnection.SetAttr("dn", guidValue);
            }
            else if (Lfg.YB(myConnection.GetAttr("dn")))
            {
                // The local dn is filled only on this branch; in every other case the implicit
                // first referral is built with an empty dn.
                dn = Lxq.B(Lfg.u(myConnection.GetAttr("BaseDN"), ""), myConnection.GetAttr("Server"));

                myConnection.SetAttr("dn", dn);
            }

            // Create a dialect to process this action.

            if (action.Equals("Get"))
            {
                Lxp.P(logger, myConnection, "filter", "orderby", "sizelimit");

                if (Lfg.YB(myConnection.GetAttr("filter")))
                {
                    myConnection.SetAttr("filter", "objectClass=*");
                }

                // This allows the user to pick the specific columns returned by LDAP
                // from the _query element. If a "*" is specified, all operational
                // attributes are returned.

                LDD connItems = (LDD)this.mlog.OT("language.service");
                Lug queryInfo = connItems.On("_query");
                // Each selected column adds one entry to each of the repeated limit and format
                // lists. A star anywhere hands off to SelectAllColumns and ends the loop.
                string[] colNames = Lfg.ff(queryInfo.GetAttr("SelectColumns"), ",");

                for (int i = 0; i < colNames.Length; i++)
                {
                    string colName = colNames[i].Trim();

                    if (LvS.v(colName, "*"))
                    {
                        this.SelectAllColumns(myConnection, queryInfo);
                        break;
                    }

                    myConnection.SetAttr("limitAttributes#", colName);

                    if (this.ListContains(this.hashColumns, colName))
                    {
                        myConnection.SetAttr("pushDataFormat#", "HASH");
                        myConnection.SetAttr("pushDataFormatCol#", colName);
                    }
                    else if (this.ListContains(this.byColumnColumns, colName))
                    {
                        myConnection.SetAttr("pushDataFormat#", "BYCOLUMN");
                        myConnection.SetAttr("pushDataFormatCol#", colName);
                    }
                    else
                    {
                        myConnection.SetAttr("pushDataFormat#", "DELIMITED");
                        myConnection.SetAttr("pushDataFormatCol#", colName);
                    }
                }


                // Every known column encoding is passed on with the request as a name and type
                // pair.
                LCB encodingIter = this.encodings.R();

                while (encodingIter.OC())
                {
                    string attrName = (string)encodingIter.Ox();
                    myConnection.SetAttr("encodingCol#", attrName);
                    myConnection.SetAttr("encodingType#", (string)this.encodings.E(attrName));
                }

                dialect = new Lxv();
            }
            else if (action.Equals("Post"))
            {
                LDD connItems = (LDD)this.mlog.OT("language.service");
                Lug queryInfo = connItems.On("_update");

                // An insert needs an RDN, and the new entry's dn is that RDN joined with a comma
                // to the parent dn.
                if (Lfg.YB(queryInfo.GetAttr("RDN")))
                {
                    throw Lxr.B("LDAP ADO Exception", "When performing an INSERT, a "
                     + "relative distinguished name (RDN) must be specified.");
                }
                else
                {
                    if (Lfg.YB(queryInfo.GetAttr("basedn")))
                    {
                        myConnection.SetAttr("dn", queryInfo.GetAttr("RDN") + ","
                         + myConnection.GetAttr("DN"));
                    }
                    else
                    {
                        myConnection.SetAttr("dn", queryInfo.GetAttr("RDN") + ","
                         + queryInfo.GetAttr("basedn"));
                    }

                    this.SetModifications(myConnection, "ADD");

                    dialect = new Lxn();
                }
            }
            else if (action.Equals("Merge"))
            {
                if (!Lfg.YB(myConnection.GetAttr("ID")))
                {
                    if (!Lfg.YB(myConnection.GetAttr("rdn")))
                    {
                        LDD connItems = (LDD)this.mlog.OT("language.service");
                        Lug queryInfo = connItems.On("_update");
                        // A rename allows only two update fields, so any field beyond those two is
                        // rejected.
                        if (queryInfo.ListAttrs().Length > 2)
                        {
                            throw Lxr.B("LDAP ADO Exception", "When modifying the "
                             + "RDN, other attributes cannot be updated.");
                        }
                        else
                        {
                            myConnection.SetAttr("newrdn", myConnection.GetAttr("rdn"));
                            dialect = new LxS();
                        }
                    }
                    else
                    {
                        this.SetModifications(myConnection, "REPLACE");
                        dialect = new Lxu();
                    }
                }
                else
                {
                    throw Lxr.B("LDAP ADO Exception", "You must specify the "
                     + "Id of the item you wish to modify.");
                }
            }
            else if (action.Equals("Delete"))
            {
                // Delete checks the lower-case id key, while the dn earlier was taken from ID;
                // both go through the same connection.
                if (!Lfg.YB(myConnection.GetAttr("id")))
                {
                    dialect = new LxT();
                }
                else
                {
                    throw Lxr.B("LDAP ADO Exception", "You must specify the "
                     + "Id of the entry you wish to delete.");
                }
            }
            else
            {
                throw Lxr.B("LDAP ADO Exception", "Only get, post, merge, "
                 + "and delete are valid actions.");
            }

            // Before processing, add the original ldap server as the idx referral
            // since no referrals were returned (save it for some action later).

            if (this.referrals.B() == 0)
            {
                string secType = myConnection.GetAttr("sslmode") == null ? "" : myConnection.GetAttr("sslmode").ToLower();
                string port = myConnection.GetAttr("port");
                bool secure = false;

                // The scheme becomes ldaps when the port is 636 or when sslmode is explicit or
                // implicit.
                if ((!Lfg.YB(port) && port.Equals("636")) || secType.Equals("explicit") || secType.Equals("implicit"))
                {
                    secure = true;
                }

                Lxe myref = new Lxe("ldap" + (secure ? "s" : "") + "://" + tmpReferer + "/" + dn);

                // We aren't following referrals, so go ahead and set this to true.

                myref.f(true);
                this.referrals.Add(myref);
            }

            try
            {
                logger.er(dialect, myConnection, this);
            }
            catch (LTg e)
            {
                // If there are referrals left to follow, log the error and go on
                // with the next one; otherwise pass the error on.

                int idx = this.NextUnfollowedReferral();

                if (idx >= 0)
                {
                    // Clearing nextReferral sends control to the branch that picks the next
                    // unfollowed referral.
                    this.nextReferral = "";

                    String logFile = myConnection.GetAttr("logfile");

                    if (logFile != null)
                    {
                        LyH.v(logFile).c(1, Lfg.fh("Error following referral: {0}", Lfg.FB(e)));
                    }
                }
                else
                {
                    throw e;
                }
            }

            // Note that the first time this is called, I know newer should be null, since the referral can't be
            // located in the connection and the referrals list would be empty.

            if (!Lfg.YB(this.nextReferral))
            {
                // Re-run the whole show since we have new referral source.
                // Set the referral source in the connection.

                myConnection.SetAttr("rows@next", this.nextReferral);

                // Re-run the whole show.

                this.E(logger, myConnection);
            }
            else
            {
                // Each pass marks one referral as followed, so the recursion ends once every
                // collected referral has been marked.
                int idx = this.NextUnfollowedReferral();

                if (idx >= 0)
                {
                    this.nextReferral = this.referrals.M(idx).M();

                    // Re-run the whole show since we have new referral source.
                    // Set the referral source in the connection.

                    myConnection.SetAttr("rows@next", this.nextReferral);

                    // Re-run the whole show.

                    this.E(logger, myConnection);
                }
            }
        }

        // Called by the mt statement to insert the rows returned by the
        // input element.
        public void Wq(Lug input)
        {
            String dn = Lfg.u(input.GetAttr("dn"), "");

            // An empty dn together with a referral exception means this result holds only
            // referrals, so no row is written.
            if (Lfg.YB(dn) && !Lfg.YB(input.GetAttr("referral:Exception")))
            {
                // No results found - collect the referrals that were returned.

                this.CollectReferrals(input);
            }
            else
            {
                String rdn = "";
                String baseDN = "";

                // The dn is split at its first comma into the RDN and the parent, so cn=a,dc=x
                // gives rdn cn=a and baseDN dc=x.
                if (dn.Contains(","))
                {
                    rdn = dn.Substring(0, dn.IndexOf(","));
                    baseDN = dn.Substring(dn.IndexOf(",") + 1);
                }
                else
                {
                    rdn = dn;
                }

                input.SetAttr("baseDN", baseDN);
                input.SetAttr("rdn", rdn);
                input.SetAttr("DN", dn);

                // If no results here - check if we were referred to another
                // server.
                if (!Lfg.YB(input.GetAttr("referral:Exception")))
                {
                    this.CollectReferrals(input);

                    input.SetAttr("rows@next", this.nextReferral);
                }

                // The input i.e., the connection, dialect and so forth,
                // are all set.  Now go retrieve all the results from the
                // search results.
                if (!Lfg.YB(dn))
                {
                    if (hashColumns.B() > 0)
                    {
                        // This means that the attributes were set in the search result
                        // column names.

                        LCo<int> counts = new LCo<int>();
                        // When no hash column has any value, a single row is written with Id 1
                        // instead of expanding nothing.
                        bool zero = true;

                        for (int i = 0; i < hashColumns.B(); i++)
                        {
                            counts.Add(input.GetAttrCount("ldap:" + hashColumns.M(i)));

                            if (counts.M(i) > 0)
                            {
                                zero = false;
                            }
                        }

                        if (zero)
                        {
                            // This probably means that it ran into some error and this virgin
                            // table was returned - go ahead and return that.

                            input.SetAttr("Id", "1|" + input.GetAttr("DN"));
                            this.mlog.On();
                        }
                        else
                        {
                            LCo<int> tmp = new LCo<int>();

                            for (int i = 0; i < hashColumns.B(); i++)
                            {
                                tmp.Add(0);
                            }

                            Lug inpCopy = this.mlog.Om();
                            // The rows are built from a copy of the input, so writing new output
                            // rows cannot change the values being expanded.
                            Lfg.u(input, inpCopy, false);

                            // The row counter restarts for each entry, so the Ids for one entry
                            // run 1|dn, 2|dn and so on.
                            this.rowCount = 0;
                            this.CreateRows(inpCopy, hashColumns, tmp, counts, 0);
                        }
                    }
                    else
                    {
                        input.SetAttr("Id", "1|" + input.GetAttr("DN"));
                        this.mlog.On();
                    }
                }
            }
        }

        // This method performs recursion through the attribute data array.
        // Note that each column in the matrix represents the same column name
        // in the LDAP server. e.g., The first column in the array might be
        // the objectClass attribute, then row 1 col 2, might be another value
        // for the object class attribute.
        private void CreateRows(Lug input, LCo<string> names, LCo<int> declrPos, LCo<int> valueCounts, int start)
        {
            if (start >= declrPos.B())
            {
                return;
            }

            // The post-increment makes start the next depth, and start equal to the number of
            // columns marks the last column.
            int pos = start++;

            // The i == 0 term keeps a column with no values from stopping every row.
            for (int i = 0; i < valueCounts.M(pos) || i == 0; i++)
            {
                declrPos.v(pos, i);

                // When we reach a position from which we have counted up to the
                // requisite number of the declared values for each column, print
                // that row, using the declared positions as the row position
                // for each of the columns.

                if (start == declrPos.B())
                {
                    Lug newVal = this.mlog.Oe();
                    Lfg.u(input, newVal, false);

                    for (int j = 0; j < declrPos.B(); j++)
                    {
                        newVal.SetAttr(names.M(j), input.GetAttr("ldap:" + names.M(j),
                                       declrPos.M(j)));
                    }

                    this.rowCount++;
                    newVal.SetAttr("Id", this.rowCount + "|" + input.GetAttr("ldap:dn"));
                    this.mlog.On();
                }
                // If there are more rows for this column that need to be printed out,
                // recurse the new set of column counts to find the next position
                // that has values that need to be printed.
                else
                {
                    this.CreateRows(input, names, declrPos, valueCounts, start);
                }
            }
        }

        // This method returns the index of the first entry in the referrals list
        // that has not been followed yet. If no such ref exists, -1 is returned.
        private int NextUnfollowedReferral()
        {
            for (int i = 0; i < this.referrals.B(); i++)
            {
                if (!this.referrals.M(i).L())
                {
                    return i;
                }
            }

            return -1;
        }

        private void CollectReferrals(Lug input)
        {
            // Get all the referrals out of the results returned - and put them
            // into the list.

            int numRefs = input.GetAttrCount("referral:urls");

            if (numRefs == 0)
            {
                String[] exceptionRef = Lfg.E(input.GetAttr("referral:exception"), true, "\n");

                foreach (string s in exceptionRef)
                {
                    if (s.IndexOf("ldap://") > -1 || s.IndexOf("ldaps://") > -1)
                    {
                        this.AddReferral(s);
                    }
                }
            }
            else
            {
                for (int i = 0; i < numRefs; i++)
                {
                    this.AddReferral(input.GetAttr("referral:urls", i));
                }
            }

            // Get the first one from the list that has not yet been followed
            // for use by the next pass.

            for (int i = 0; i < this.referrals.B(); i++)
            {
                if (!this.referrals.M(i).L())
                {
                    this.nextReferral = this.referrals.M(i).M();
                    break;
                }
                else
                {
                    this.nextReferral = "";
                }
            }
        }

        private void AddReferral(string referral)
        {
            Lxe myref = new Lxe(referral);

            // Duplicates are detected through Lxe equality, so the same URL is queued only once.
            if (!this.referrals.Contains(myref))
            {
                this.referrals.Add(myref);
            }
        }

        private void SetModifications(Lug request, string modOp)
        {
            LDD connItems = (LDD)this.mlog.OT("language.service");
            Lug userData = connItems.On("_update");
            Lug buf = this.mlog.Om();
            string[] data = userData.ListAttrs();

            for (int i = 0; i < data.Length; i++)
            {
                string colName = data[i];

                string rawCol = Lxq.j(colName);

                // The ID, RDN and BaseDN fields identify the entry rather than describe it, so
                // they are never sent as modifications.
                if (LvS.v(rawCol, "ID") || LvS.v(rawCol, "RDN")
                    || LvS.v(rawCol, "BaseDN"))
                {
                    continue;
                }

                if (this.ListContains(this.byColumnColumns, rawCol))
                {
                    // For a replace, the by-column attribute is first filled with the server's
                    // current values, so setting one slot keeps the other values instead of
                    // dropping them.
                    if ((buf.GetAttrCount(rawCol) <= 0) && LvS.v(modOp, "REPLACE"))
                    {
                        // Better catch this right here - getting some output
                        // from this call will be useful for the user.

                        Lug myData = this.mlog.Om();
                        Lxw.u(this.mlog, myData);
                        myData.SetAttr("dn", request.GetAttr("dn"));
                        myData.SetAttr("scope", "BASEOBJECT");
                        Lug[] results = this.mlog.mp(new Lxv(), myData);

                        if (results.Length <= 0)
                        {
                            throw Lxr.B("LDAP ADO Exception", "The distinguished "
                             + "name {0} does not exist on the LDAP server.", myData.GetAttr("dn"));
                        }
                        else
                        {
                            Lug origResult = results[0];

                            for (int k = 0; k < origResult.GetAttrCount("ldap:" + rawCol); k++)
                            {
                                buf.SetAttr(rawCol,
                                 origResult.GetAttr("ldap:" + rawCol, k), k);
                            }
                        }
                    }

                    // The number in the column name is one-based, so a column suffixed with 2
                    // overwrites value index 1.
                    buf.SetAttr(rawCol, userData.GetAttr(data[i]),
                     Lxq.X(data[i]) - 1);
                }
                else
                {
                    string[] values = Lfg.ff(userData.GetAttr(data[i]), this.delimiter);

                    bool singleAttr = true;

                    for (int j = 0; j < values.Length; j++)
                    {
                        // Only the first value of an attribute carries its name; an empty type on
                        // the following entries marks them as more values of the same attribute.
                        if (singleAttr)
                        {
                            request.SetAttr("attrType#", colName);
                            singleAttr = false;
                        }
                        else
                        {
                            request.SetAttr("attrType#", "");
                        }

                        // Set 'UTF-8' for regular string encoding.  'BASE64' should be 
                        // specified if the string value is the Base64 encoded string.
                        request.SetAttr("attrEncoding#",
                          (string)this.encodings.E(colName.ToLower()));
                        request.SetAttr("attrValue#", values[j]);
                        request.SetAttr("attrModOp#", modOp);
                    }
                }
            }

            // Go through the buffered by-column attributes and add each of
            // their values.

            string[] finalNames = buf.ListAttrs();

            // Buffered by-column attributes are sent after all the others, using the same rule of
            // one named entry followed by unnamed ones.
            for (int i = 0; i < finalNames.Length; i++)
            {
                for (int j = 0; j < buf.GetAttrCount(finalNames[i]); j++)
                {
                    if (j == 0)
                    {
                        request.SetAttr("attrType#", finalNames[i]);
                    }
                    else
                    {
                        request.SetAttr("attrType#", "");
                    }

                    request.SetAttr("attrEncoding#",
                     (string)this.encodings.E(finalNames[i].ToLower()));
                    request.SetAttr("attrValue#", buf.GetAttr(finalNames[i], j));
                    request.SetAttr("attrModOp#", modOp);
                }
            }
        }

        // Turns a select *, or in the case where HandleChoice is true,
        // list all the attribute names the 'old' way.
        private void SelectAllColumns(Lug request, Lug queryInfo)
        {
            Lug connection = this.mlog.Om();
            connection.SetAttr("query:table", queryInfo.GetAttr("Table"));
            connection.SetAttr("connectionobject", request.GetAttr("connectionobject"));
            Lug[] columnDefs = this.mlog.mp(new Hg(), connection);

            string[] selectColumns = Lfg.ff(queryInfo.GetAttr("SelectColumns"), ",");
            LCo<string> columns = new LCo<string>();

            foreach (string s in selectColumns)
            {
                string trimV = s.Trim();
                foreach (Lug colDef in columnDefs)
                {
                    string colName = colDef.GetAttr("columnName");
                    if (LvS.v(trimV, "*") || LvS.v(trimV, colName))
                    {
                        columns.Add(colName);
                    }
                }
            }

            LCx<string, string> columnMap = new LCx<string, string>();

            using (Lvn<string> columnIter = columns.X())
            {
                while (columnIter.MoveNext())
                {
                    string s = columnIter.Current;

                    // Special case handling here - the s here may be such that a
                    // handling element has already munged the name.
                    bool found = false;

                    using (Lvn<string> splitIter = this.byColumnColumns.X())
                    {
                        while (splitIter.MoveNext())
                        {
                            string t = splitIter.Current;

                            // The comparison ignores case, and the underscore keeps a base name
                            // from matching a longer name that only begins with it.
                            if (s.ToLower().StartsWith(t.ToLower() + "_"))
                            {
                                columnMap.E(t, t);
                                request.SetAttr("pushDataFormat#", "BYCOLUMN");
                                request.SetAttr("pushDataFormatCol#", t);
                                found = true;
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        columnMap.E(s, s);
                    }

                    // If this is marked as a hash column, make subsequent calls retrieve
                    // the data in the hash format.
                    if (this.ListContains(this.hashColumns, s))
                    {
                        request.SetAttr("pushDataFormat#", "HASH");
                        request.SetAttr("pushDataFormatCol#", s);
                    }
                    else
                    {
                        request.SetAttr("pushDataFormat#", "DELIMITED");
                        request.SetAttr("pushDataFormatCol#", s);
                    }
                }
            }

            // Now go ahead and register the columns so we don't encode
            // something we don't need.
            LCB keyIter = columnMap.o();

            while (keyIter.OC())
            {
                request.SetAttr("limitAttributes#", columnMap.f((string)keyIter.Ox()));
            }
        }

        // Retrieves the data format and encoding of each column of the
        // queried table.
        private void LoadColumnFormats(Lug myDB)
        {
            Lug conn = this.mlog.Om();
            LDD connItems = (LDD)this.mlog.OT("language.service");
            Lug queryInfo = connItems.On("_query");
            conn.SetAttr("query:table", Lfg.u(queryInfo.GetAttr("Table"), ""));
            conn.SetAttr("connectionobject", Lfg.u(myDB.GetAttr("connectionobject"), ""));
            Lug[] columnDefs = this.mlog.mp(new Hg(), conn);

            // The structure of this is to say what column is associated with a particular
            // action as well as to denote what encoding format should be applied to
            // the incoming data.

            foreach (Lug colDef in columnDefs)
            {
                string dataFormat = Lfg.u(colDef.GetAttr("other:dataFormat"), "delimitedData");
                string colName = colDef.GetAttr("ColumnName");
                string encoding = Lfg.u(colDef.GetAttr("other:encoding"), "UTF8");

                // splitDataByRow columns become row-expanded hash columns, and anything not
                // recognised falls back to delimited.
                if (LvS.v(dataFormat, "splitDataByRow"))
                {
                    this.hashColumns.Add(colName);

                    this.SetEncoding(encoding, colName);
                }
                else if (LvS.v(dataFormat, "splitDataByCol"))
                {
                    // A by-column name loses its last _suffix, so mail_1 is stored as mail.
                    this.byColumnColumns.Add(LvS.B(colName, 0, colName.LastIndexOf("_")));

                    this.SetEncoding(encoding, LvS.B(colName, 0, colName.LastIndexOf("_")));
                }
                else
                {
                    this.delimitedColumns.Add(colName);
                    this.SetEncoding(encoding, colName);
                }
            }
        }

        // This method takes an encoding for a particular column
        // and encodings the column as per the encoding specified.
        private void SetEncoding(string encName, string column)
        {
            // Only utf8 and base64 are accepted; any other value fails the whole request while the
            // column formats are loaded.
            if (LvS.v(encName, "utf8"))
            {
                // Keys are stored in lower case and looked up with lower-case names elsewhere.
                this.encodings.B(column.ToLower(), "UTF8");
            }
            else if (LvS.v(encName, "base64"))
            {
                this.encodings.B(column.ToLower(), "BASE64");
            }
            else
            {
                throw new LTg("ldapadoopsLDAP",
                              "Invalid encoding '" + encName + "' "
                              + "specified for column '" + column + "'.");
            }
        }

        private bool ListContains(LCo<string> lst, string searchTerm)
        {
            for (int i = 0; i < lst.B(); i++)
            {
                string atr = lst.M(i);

                if (LvS.v(atr, searchTerm))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
