/*
 * Request builders for the connector's operations. Afj and AfU take the URL and postdata for a
 * table from the query builder I. AfU also handles attachment uploads, a bulk path for issues, and
 * a per-row loop for other tables that posts custom field values one request at a time. Afg routes
 * stored-procedure calls by operationName to a handler class, and for the OAuth operations cuu
 * selects between two handler sets.
 */
namespace bj200m {
    internal class Afj : AAy {
        public override void sO() {
            // I.P() runs before I.e() and before the postdata is read from I's V; AfU uses the
            // same order for each row.
            I.P();
            u = cuq + I.e();
            ((AAc)this).F.rC("postdata", AAd.b(((Afm) I).V, ((AAc)this).D, false));
            cuw = true;
        }
    }

    internal class Afg : AAd, Ve {
        public void QQ(Ucf oDriver) {
            dz(oDriver);
            ((AAc)this).F.rC("IsStoredProcedure", "true");
            // operationName selects the handler by tX.Dm comparisons; a name that matches no
            // branch returns without running any handler.
            string operationName = oDriver.NX("operationName");
            m.l(oDriver.NX("constraintType"), operationName);
            if (tX.Dm(operationName, "ChangeIssueStatus")) {
                oDriver.EX(new AfB(), ((AAc)this).F);
                return;
            }
            // For the three OAuth operations, cuu picks between two handler classes; in that case
            // the authorization-URL branch also adds audience and prompt=consent parameters to F.
            if (tX.Dm(operationName, "GetOAuthAccessToken")) {
                if (cuu) {
                    oDriver.EX(new ASm(), ((AAc)this).F);
                } else {
                    oDriver.EX(new ASe(), ((AAc)this).F);
                }
                return;
            }
            if (tX.Dm(operationName, "GetOAuthAuthorizationURL")) {
                if (cuu) {
                                ((AAc)this).F.rC("param:audience", "api.atlassian.com");
                                ((AAc)this).F.rC("param:prompt", "consent");
                                oDriver.EX(new Aei(), ((AAc)this).F);
                } else {
                    oDriver.EX(new ASt(), ((AAc)this).F);
                }
                return;
            }
            if (tX.Dm(operationName, "RefreshOAuthAccessToken")) {
                if (cuu) {
                    oDriver.EX(new Amt(), ((AAc)this).F);
                } else {
                    oDriver.EX(new ASW(), ((AAc)this).F);
                }
                return;
            }
            // The error-message encoding setting in F is cleared only for downloads.
            if (tX.Dm(operationName, "DownloadAttachment")) {
                ((AAc)this).F.rC("errormessageencoding", (string) null);
                oDriver.EX(new Afi(), ((AAc)this).F);
                return;
            }
            if (tX.Dm(operationName, "CreateCustomField")) {
                oDriver.EX(new Afn(), ((AAc)this).F);
                return;
            }
            if (tX.Dm(operationName, "SelectTimeTrackingProvider")) {
                 oDriver.EX(new ASj(), ((AAc)this).F);
                return;
            }
            if (tX.Dm(operationName, "SetTimeTrackingSettings")) {
                oDriver.EX(new ASg(), ((AAc)this).F);
                return;
            }
            if (tX.Dm(operationName, "GetTimeTrackingSettings")) {
                oDriver.EX(new AfK(), ((AAc)this).F);
                return;
            }
        }

        public string QL() {
            return "";
        }
    }

    internal class AfU : Aej {
        public override void sO() {
            // For Attachments the request becomes an upload: cur is set to UPLOAD, the row fields
            // other than Name, FilePath and ContentEncoded are copied into F, and base.o()
            // supplies the filename.
            if (tX.Dm(((AAc)this).D, "Attachments")) {
                cur = "UPLOAD";
                o();
                ((AAc)this).F.rC("filename", base.o());
            }
            I.P();
            u = cuq + I.e();
            ((AAc)this).F.rC("postdata", AAd.b(((Afm) I).V, ((AAc)this).D, false));
            G = true;
        }

        public override void sm(yR dr) {
            if (tX.Dm(((AAc)this).D, "Issues")) {
                // Issues go out as one bulk request: the URL comes from tX.Xm applied to cuq with
                // the rest/api/2 and rest/api/3 segments, plus issue/bulk. K points result parsing
                // at /json/issues, and l builds postdata from the rows.
                u = tX.Xm(cuq, "rest/api/2", "rest/api/3") + "issue/bulk";
                K = "/json/issues";
                ((AAc)this).F.rC("postdata", l(dr));
                return;
            }
            {
                // yh lines up custom attribute names in K with their columns in azm by index, so
                // aCustomAttributes[i] and atts[i] describe the same field.
                yh vaCustomFields = new yh(dr, cuo.vv().k().fT(), cuo.vv().fT(), cuo.vv().fG(), m);
                string[] aCustomAttributes = vaCustomFields.K;
                gLA[] atts = vaCustomFields.azm;
                ((AAc)this).F.rC("requesttype", "post");
                // Each row becomes its own POST. Only attributes the row holds (dr.pG) become text
                // fields. The query is then re-prepared, and url, postdata and repeatelementxpath
                // are reset in F before cun.yN sends the row with E.
                while (dr.QQ()) {
                    gWR<gWX> fields = new gWR<gWX>();
                    for (int i = 0; i < aCustomAttributes.Length; i++) {
                        if (dr.pG(dr.pC(aCustomAttributes[i]))) {
                            string sFieldName = atts[i].M();
                            string sFieldValue = dr.pT(dr.pC(aCustomAttributes[i]));
                            fields.Add(new gfR(sFieldName, new gcQ(new gcR(gcB.Text, sFieldValue))));
                        }
                    }
                    ((Afm) I).HP(fields);
                    I.P();
                    ((AAc)this).F.rC("repeatelementxpath", K);
                    ((AAc)this).F.rC("url", cuq + I.e());
                    ((AAc)this).F.rC("postdata", AAd.b(((Afm) I).V, ((AAc)this).D, false));
                    cun.yN(E, ((AAc)this).F, this);
                }
                E = null;
            }
        }

        public override void sy(UOy theseProps) {
            x.Add(theseProps);
        }

        /// <summary>
        /// Every result row passed here is marked Success=true before it is added to e.
        /// </summary>
        public override void sJ(UOy theseProps) {
            theseProps.rC("Success", "true");
            this.e.Add((object) theseProps);
        }

        /// <summary>
        /// Skips the three file-content fields and copies every other field value into F under its
        /// own name, passing "" to fa.
        /// </summary>
        void o() {
            foreach (gWX field in cuo.F().fT()) {
                string sFieldName = field.c();
                if (tX.Dm(sFieldName, "Name") || tX.Dm(sFieldName, "FilePath") || tX.Dm(sFieldName, "ContentEncoded")) {
                    continue;
                }
                ((AAc)this).F.rC(sFieldName, field.Uy().Um().fa(""));
            }
        }
    }
}
