/*
 * Creates an association between two entity sets by sending the link request that binds an
 * existing row of one table to an existing row of another. GW runs the shared setup in a() and
 * then l(). l() reads the source table's columns to find its key type and the navigation column
 * that names the target table, builds source and destination key URLs, and picks the HTTP method.
 * It writes these values into base.dew and hands request, dew and this to request.ro.
 */
using System;
using EvdeFen.ODBC;
using EvdeFen.ODBC.Olingo;
using EvdeFen.ODBC.Client;
namespace ue230D {
    internal class ytA : ytJ, xb, MOu {
        public string io() {
            string result = "";
            return result;
        }

        public void GW(ue134D.rvI request) {
            a(request);
            l(request);
        }

        public void l(ue134D.rvI request) {
            // Both provider capabilities must be present; if either is missing, the operation is
            // refused before any metadata is read.
            if (!(base.dfc.np(vx.M) && base.dfc.np(vx.N))) {
                throw zp.j("CreateAssociation", "The provider does not allow the \"{0}\" operation.", new object[] {
               "CreateAssociation"});
            }

            string fromTable = base.l.NN("fromtable");
            Mze[] columns = cb.K(base.dfc, fromTable);
            string sourceKeyType = "";
            string targetKeyType = "";
            string targetTable = "";
            string navigationProperty = request.NN("tonavigationproperty");
            bool isCollection = false;
            // The last key column seen sets the source key type, and the navigation column whose
            // internal name matches the requested property supplies the target table and whether
            // it is a collection.
            for (int i = 0; i < columns.Length; i++) {
                if (columns[i].hh()) {
                    sourceKeyType = columns[i].ck("other:internaldatatype");
                } else if (pd.Ak(columns[i].ck("other:isnavigation"), false) && pd.At(columns[i].ck("other:internalcolumnname"), navigationProperty)) {
                    targetTable = columns[i].ck("other:navgationreftable");
                    isCollection = pd.Ak(columns[i].ck("other:naviscollection"), false);
                }
            }

            if (pd.bF(m)) {
                m = base.dew.sL("url");
            }

            if (pd.bF(targetTable)) {
                throw new ue184D.fA("500", "Unable to perform an association on [" + navigationProperty + "]. Could not identify a matching EntitySet to reference the existing entity from.");
            }

            // When resolveUrls is false the URL is plain concatenation, so m must already end with
            // the separator the service expects.
            string targetUrl = (!resolveUrls) ? (m + targetTable) : ytJ.x(m, targetTable, request, useAlternateKeys);
            string sourceUrl = (!resolveUrls) ? (m + fromTable) : ytJ.x(m, fromTable, request, useAlternateKeys);
            try {
                columns = cb.K(base.dfc, targetTable);
                int j = 0;
                while (j < columns.Length) {
                    if (columns[j].hh()) {
                        targetKeyType = columns[j].ck("other:internaldatatype");
                        break;
                    }

                    j++;
                }
            } catch (ue184D.fA ex) {
                if (pd.At(pd.XI(ex), zp.a("Unable to retrieve columns for table [{0}].", new object[] {
                    targetTable
                }))) {
                    targetKeyType = "Edm.String";
                } else {
                    throw;
                }
            }

            // Either setting turns on GMT conversion: convertdatetimetogmt wins when true,
            // otherwise ConvertToGMT decides.
            bool convertToGmt = (!base.dfc.BJ("convertdatetimetogmt", false)) ? base.dfc.BJ("ConvertToGMT", false) : base.dfc.BJ("convertdatetimetogmt", false);
            double version = Q();
            // The comma-to-dot replace keeps the version dot-separated when the current culture
            // formats the double with a decimal comma.
            base.dew.Aq("odataversion", (Q() + "").Replace(',', '.'));
            h(base.dew, cb.O(request, fromTable, useAlternateKeys));
            if (!pd.bF(request.NN("UrlId"))) {
                base.dew.Aq("sourceid", request.NN("UrlId"));
            } else {
                // An explicit UrlId overrides the computed id, which has the form sourceUrl + "("
                // + formatted fromid + ")/".
                base.dew.Aq("sourceid", sourceUrl + "(" + FormatKeyValue(sourceKeyType, request.NN("fromid"), version, "", convertToGmt, K(), base.E(), f(), "", true) + ")/");
            }

            base.dew.Aq("destinationentityset", navigationProperty);
            if (!pd.bF(request.NN("ToUrlId"))) {
                base.dew.Aq("destinationid", request.NN("ToUrlId"));
            } else {
                base.dew.Aq("destinationid", targetUrl + "(" + FormatKeyValue(targetKeyType, request.NN("toid"), version, "", convertToGmt, K(), base.E(), f(), "", true) + ")/");
            }

            if (!pd.bF(request.NN(""))) {
                base.dew.Aq("method", request.NN("").ToUpper());
            } else if (!isCollection) {
                base.dew.Aq("method", "PUT");
            }

            request.ro(new yKM(), base.dew, this);
        }

        public string FormatKeyValue(string dataType, string value, double version, string format, bool convertToGmt, string option1, string option2, string option3, string option4, bool encodeValue) {
            return yHO.W(dataType, value, version, format, convertToGmt, option1, option2, option3, option4, encodeValue);
        }

        /// <summary>
        /// Each returned row only triggers base.l.Hc(); the row contents are not read here.
        /// </summary>
        public void iH(yOK row) {
            base.l.Hc();
        }

        protected internal bool useAlternateKeys = false;
        protected internal bool resolveUrls = true;
    }
}
