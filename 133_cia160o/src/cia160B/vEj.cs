/*
 * Handlers for listing tables, listing columns, selecting rows and changing data on a remote XML
 * service, each registered under an operation name in the static map that vEs fills. The front
 * handlers (vEj, vEB, vEK, vEx, vEh) read the call context, get a request string from base-class
 * helpers, store it as bzt's data attribute and pass bzt to a worker from the vEI family. vEI
 * builds the request object caf, sends the data to the url and throws on error tags in the
 * response. It feeds streamed bytes through its decoder into either the Y parser or the vEP
 * reader, chosen by cag. Paging state runs in a loop: vEE stamps each emitted row with rows@next,
 * and the next vEK call reads that value back to resume counting against the limit.
 */
using System;

using CIHelper;
using cia160B;

namespace cia160B 
{
    /// <summary>
    /// Column-listing front handler: it asks the base class for a LIST_COLUMNS request for the
    /// table named in bzt's tablename attribute, then hands bzt to vET, which sends the request and
    /// fills vEI.cad.
    /// </summary>
    internal class vEj : vEu, cia8B3.In 
    {
        #region Runtime Code

        private string tableName;
        public string Av()
        {
            string info = "";
            return info;
        }

        /// <summary>
        /// bzs has to be set before G, because G receives it. The request is stored on bzt before
        /// AE so that the vET worker can read it as its data value.
        /// </summary>
        public void nv(cia8B3.vuQ context)
        {
            this.bzs = context;
            this.G(this.bzs);
            cia8B3.vlu languageService = (cia8B3.vlu)context.gW("language.service");
            cia8B3.vWK query = languageService.gM("_query");
            this.tableName = this.bzt.GetAttr("tablename");
            string request = this.N("LIST_COLUMNS", this.tableName);
            this.bzt.SetAttr("data", request);
            this.bzs.AE(new vET(), this.bzt);
        }

        #endregion
    }

    /// <summary>
    /// Table-listing front handler. It hands off with AE rather than Mg, so unlike vEx it attaches
    /// no item callback and vEg's items are passed on.
    /// </summary>
    internal class vEB : vEu, cia8B3.In 
    {
        #region Runtime Code

        public string Av()
        {
            string info = "";
            return info;
        }

        public void nv(cia8B3.vuQ context)
        {
            this.bzs = context;
            this.G(this.bzs);
            string request = this.N("LIST_TABLES");
            this.bzt.SetAttr("data", request);
            this.bzs.AE(new vEg(), this.bzt);
        }

        #endregion
    }

    /// <summary>
    /// Static registry filled once by the static constructor. M maps each operation name to the
    /// type that handles it, and J collects two setting strings; the other fields start empty or
    /// null.
    /// </summary>
    internal class vEs
    {
        #region Runtime Code

        public static bool o;
        public static bool u;
        public static string[] T;
        public static string[] Y;

        public static cia8B3.vAg<string, Type> M;
        public static cia8B3.vAg<string, Type> r;
        public static cia8B3.Ec J;

        static vEs()
        {
            o = false;
            u = false;
            T = new string[0];
            Y = null;
            M = new cia8B3.vAg<string, Type>();
            r = null;
            J = new cia8B3.Ec();
            // As with any C# static constructor, this runs once, on first access to a vEs member,
            // so the vEQ registration and the map entries below happen a single time.
            cia8B3.gf.R(new vEQ());
            J.l("ReplicationTimeCheckColumn=WhenModified");
            J.l("IsBulkModeSupport=true");
            // Each key is an operation name and each value the handler type. TESTCONNECTION reuses
            // the LIST_TABLES request through vEx, and INSERT, UPDATE and DELETE map to vEO, vEh
            // and vEW.
            M.e("MELMETRO.INTACCTADOOPS.TESTCONNECTION", typeof(vEx));
            M.e("MELMETRO.INTACCTADOOPS.LISTTABLES", typeof(vEB));
            M.e("MELMETRO.INTACCTADOOPS.LISTCOLUMNS", typeof(vEj));
            M.e("MELMETRO.INTACCTADOOPS.SELECT", typeof(vEK));
            M.e("MELMETRO.INTACCTADOOPS.INSERT", typeof(vEO));
            M.e("MELMETRO.INTACCTADOOPS.UPDATE", typeof(vEh));
            M.e("MELMETRO.INTACCTADOOPS.DELETE", typeof(vEW));
        }

        #endregion
    }

    /// <summary>
    /// Row-selection front handler. It works out how many rows earlier pages already emitted, stops
    /// if the limit is reached, and otherwise builds a SELECT request and passes the table, count,
    /// limit and column list to vEE on bzt.
    /// </summary>
    internal class vEK : vEu, cia8B3.In 
    {
        #region Runtime Code

        private cia8B3.vWK connection;

        /// <summary>
        /// Static, so every vEK instance shares one count; each nv call overwrites it before use.
        /// </summary>
        private static int pushedRows;
        public string Av()
        {
            string info = "";
            return info;
        }

        public void nv(cia8B3.vuQ context)
        {
            this.bzs = context;
            this.G(this.bzs);
            cia8B3.vlu languageService = (cia8B3.vlu)context.gW("language.service");
            this.connection = languageService.gM("_connection");
            cia8B3.vWK query = languageService.gM("_query");
            string table = query.GetAttr("table");
            string nextToken = "";
            // The column list stays one string here; vEE later splits it on commas to build its
            // field mapping.
            string columns = query.GetAttr("IntacctColumns");
            // -1 is passed as the fallback argument. Any limit of 0 or below skips the early stop
            // below, so the request is always sent.
            int limit = cia20A.vBf.P(query.GetAttr("LIMIT"), -1);
            // rows@next is set by vEE.En on rows of a previous page and holds the count of rows
            // emitted so far. In this branch that value becomes both the next-page token and the
            // pushedRows count; in the other branch the count restarts at 0.
            if (!cia20A.vBf.uH(this.bzs.go("rows@next")))
            {
                nextToken = this.bzs.go("rows@next");
                vEK.pushedRows = cia20A.vBf.um(nextToken);
            }
            else
            {
                vEK.pushedRows = 0;
            }
            // Worked case: limit 250 and rows@next "250" give pushedRows 250 >= 250, so nothing is
            // requested. With rows@next "200" the call goes on, and vEE emits at most 50 more
            // rows.
            if (limit > 0 && vEK.pushedRows >= limit)
            {
                return;
            }
            string request = this.s("SELECT", table, nextToken, limit);
            this.bzt.SetAttr("data", request);
            this.bzt.SetAttr("tablename", table);
            // string.Concat turns the ints into text; vEE reads them back as PushedRows and Limit.
            this.bzt.SetAttr("pushedrows", string.Concat(vEK.pushedRows));
            this.bzt.SetAttr("limit", string.Concat(limit));
            this.bzt.SetAttr("columns", columns);
            this.S.Clear();
            this.bzs.AE(new vEE(), this.bzt);
        }

        #endregion
    }

    /// <summary>
    /// Connection check. It sends the same LIST_TABLES request as vEB, but through Mg with itself
    /// as the Th handler. Its nZ has an empty body, so the returned items are discarded.
    /// </summary>
    internal class vEx : vEu, cia8B3.In, cia8B3.Th 
    {
        #region Runtime Code

        public string Av()
        {
            string info = "";
            return info;
        }

        public void nv(cia8B3.vuQ context)
        {
            this.bzs = context;
            this.G(this.bzs);
            string request = this.N("LIST_TABLES");
            this.bzt.SetAttr("data", request);
            this.bzs.Mg(new vEg(), this.bzt, this);
        }

        public void nZ(cia8B3.vWK item)
        {
        }

        #endregion
    }

    /// <summary>
    /// Update front handler. The result of R picks the path: when R returns false, a single UPDATE
    /// request is built and run by vEf; otherwise S is passed to V.
    /// </summary>
    internal class vEh : vEu, cia8B3.In 
    {
        #region Runtime Code

        /// <summary>
        /// Static, so the flag is shared by all instances and overwritten on each nv call.
        /// </summary>
        private static bool handledInBatch = false;
        public string Av()
        {
            string info = "";
            return info;
        }

        public void nv(cia8B3.vuQ context)
        {
            this.bzs = context;
            this.G(this.bzs);
            vEh.handledInBatch = this.R();
            if (!vEh.handledInBatch)
            {
                string request = this.N("UPDATE", null);
                this.bzt.SetAttr("data", request);
                this.bzs.AE(new vEf(), this.bzt);
            }
            else
            {
                this.V(this.S);
            }
        }

        #endregion
    }

    /// <summary>
    /// Base for the workers that send a request and read the response. It holds the request object
    /// caf, a decoder for streamed bytes, and the parser Y or reader i that receives them. It also
    /// has the shared helpers that check for errors and turn field records into column items.
    /// </summary>
    internal class vEI : cia8B3.IK 
    {
        #region Runtime Code

        /// <summary>
        /// Decodes the byte chunks that arrive in C; each handler object has its own decoder.
        /// </summary>
        private CIHelper.vBj decoder = new CIHelper.vBj();
        /// <summary>
        /// Holds a vuK thrown while C decodes or forwards data, so the error does not escape the
        /// callback.
        /// </summary>
        private cia8B3.vuK lastError = null;
        /// <summary>
        /// Chooses the target of decoded data in C. true sends it to the vEP reader i, as vEE does;
        /// false sends it to the Y parser, as vET and vEf do.
        /// </summary>
        public bool cag = false;
        public cia8B3.vgv Y;
        public vEP i;
        public cia8B3.vgj caf;
        public cia8B3.vuQ cah;
        /// <summary>
        /// Builds caf from the context's EZ() value and F's connection id, then applies the content
        /// type and the optional logging settings. The workers call this before they set data and
        /// url.
        /// </summary>
        public void gW()
        {
            this.caf = new cia8B3.vgj(this.cah.EZ(), this.F(this.cah));
            this.caf.F(this.cah.go("contenttype"));
            string recordFile;
            if (!cia20A.vBf.uH(this.cah.go("logfile")))
            {
                this.caf.U("TransferredRequest=On");
            }
            // recordFile is assigned inside the condition, so the same value that passed the check
            // is quoted into the RecordToFile setting.
            if (!cia20A.vBf.uH(recordFile = this.cah.go("recordtofile")))
            {
                this.caf.U("RecordToFile=\"" + recordFile + "\"");
            }
        }

        /// <summary>
        /// Input descriptors shared by the Av info strings. U ends with g, so each info that embeds
        /// U also lists the logging inputs.
        /// </summary>
        public static string g = "<input name=logfile      desc='Specifies a file where the request and response XML is logged.'/><input name=verbosity    desc='An integer describing the level of logging detail to use.'/>";
        public static string U = "<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" + vEI.g;
        public static string T = "intacctops";
        /// <summary>
        /// Paths into the response. For example, bzy is /response/operation/result/data, and d is
        /// /response/operation/result/data/Type/Fields/Field/, the field node that vET maps.
        /// </summary>
        public static string y = "/response/operation/result";
        public static string bzy = vEI.y + "/data";
        public static string e = vEI.y + "/status";
        public static string d = vEI.bzy + "/Type/Fields/Field/";
        public static string bzz = "/";
        public static string v = vEI.bzy + "@resultId";
        public static string f = vEI.bzy + "@numremaining";
        public static string caa = vEI.bzy + "@count";
        /// <summary>
        /// Error-path suffixes. G appends them under three roots (/response, /response/operation
        /// and /response/operation/result) to find codes and descriptions.
        /// </summary>
        public static string r = "/errormessage/error/errorno/";
        public static string o = "/errormessage/error/description/";
        public static string cab = "/errormessage/error/description2/";
        public static string[] x = new string[]
        {
            "ACCTTITLEBYLOC",
            "APADVANCE",
            "APADVANCEITEM",
            "APDETAIL",
            "APPYMTENTRY",
            "APRECORD",
            "ARADVANCE",
            "ARADVANCEITEM",
            "ARDETAIL",
            "ARINVOICEPAYMENT",
            "ARRECORD",
            "AUDUSERTRAIL",
            "BANKACCOUNT",
            "BILLABLEEXPENSES",
            "BILLINGTEMPLATE",
            "CHECKLAYOUT",
            "CLOSEBOOKS",
            "CMDETAIL",
            "CMRECORD",
            "CNSACCOUNT",
            "CNSPERIOD",
            "COMPANYPREF",
            "CONTRACT",
            "CONTRACTDETAIL",
            "DOCRECALLS",
            "DOCUMENTPARINVGL",
            "DOCUMENTPARPRGL",
            "DOCUMENTPARSUBTOTAL",
            "EEDETAIL",
            "EERECORD",
            "EXPENSESAPPROVAL",
            "FINANCIALACCOUNT",
            "GLDOCDETAIL",
            "GLJOURNAL",
            "IERELATION",
            "INVDOCUMENTPARTOTALS",
            "INVRECURDOCUMENT",
            "ITEMVENDOR",
            "ITEMWAREHOUSEINFO",
            "KITCOSTING",
            "LOCATIONENTITY",
            "OPENBOOKS",
            "PODOCUMENTAPPROVAL",
            "PORECURDOCUMENT",
            "PRENTRY",
            "PROJECTTOTALS",
            "PRTAXENTRY",
            "PSADOCUMENT",
            "REPORTINGAC",
            "REPORTINGACHEADER",
            "SUBSIDIARY",
            "TAXADJJRNL",
            "TIMESHEETAPPROVAL",
            "USERADJBOOK",
            "WFPMBATCH",
            "ALLOCATIONITEMPRICELIST",
            "ALLOCATIONPRICELIST",
            "CONTRACTBILLINGSCHEDULE",
            "CONTRACTBILLINGSCHEDULEENTRY",
            "CONTRACTBILLINGTEMPLATE",
            "CONTRACTBILLINGTEMPLATEENTRY",
            "CONTRACTDETEAILEXPENSEDETAIL",
            "CONTRACTEXPENSE",
            "CONTRACTEXPENSE2SCHUEDLE",
            "CONTRACTEXPENSEDETAIL",
            "CONTRACTEXPENSEGLCONFIG",
            "CONTRACTEXPENSESCHEDULE",
            "CONTRACTEXPENSESCHEDULEENTRY",
            "CONTRACTEXPENSETEMPLATE",
            "CONTRACTITEMPRCLSTENTYTIER",
            "CONTRACTITEMPRICELIST",
            "CONTRACTITEMPRICELISTENTRY",
            "CONTRACTPRICELIST",
            "CONTRACTREVENUE2SCHEDULE",
            "CONTRACTREVENUEGLCONFIG",
            "CONTRACTREVENUESCHEDULE",
            "CONTRACTREVENUESCHEDULEENTRY",
            "CONTRACTREVENUETEMPLATE",
            "CONTRACTUSAGEBILLING"
        };
        /// <summary>
        /// TABLE:COLUMN pairs that b leaves out of the column list, matched through K in non-strict
        /// mode.
        /// </summary>
        public static string[] A = new string[]
        {
            "APBILLPAYMENT:RECORD_URL",
            "EEXPENSESPAYMENT:RECORD_URL",
            "GLACCTGRPHIERARCHY:RECORD_URL",
            "GLACCOUNT:RSEMINAR_PACKAGE",
            "GLDOCDETAIL:RECORD_URL",
            "GLRESOLVE:RECORD_URL",
            "RECURDOCUMENTENTRY:VENDORID",
            "RECURDOCUMENTENTRY:VENDORNAME",
            "RECURDOCUMENTENTRY:EMPLOYEEID",
            "RECURDOCUMENTENTRY:EMPLOYEENAME",
            "ARINVOICE:RSEMINAR_REGISTRATION",
            "CUSTOMER:RATTENDEE",
            "CUSTOMER:RMISC_SUPPORTING_DOCUMENT",
            "ITEM:RSEMINAR_PACKAGE",
            "LOCATION:RSEMINAR",
            "VENDOR:RMISC_SUPPORTING_DOCUMENT",
            "CONTRACTITEMPRICELISTENTRY:RECORD_URL",
            "CUSTOMERVISIBILITY:RECORD_URL",
            "EXCHANGERATETYPES:RECORD_URL",
            "USERROLES:RECORD_URL",
            "VENDORVISIBILITY:RECORD_URL"
        };
        public static string[] cac = new string[]
        {
            "APADJUSTMENTITEM",
            "APBILLITEM",
            "APIUSAGEDETAIL",
            "APPAYMENTITEM",
            "APRECURBILLENTRY",
            "ARADJUSTMENTITEM",
            "ARINVOICEITEM",
            "ARPAYMENTITEM",
            "ARRECURINVOICEENTRY",
            "ALLOCATIONENTRY",
            "BANKFEEENTRY",
            "CCTRANSACTIONENTRY",
            "CHARGEPAYOFFENTRY",
            "CREDITCARDFEEENTRY",
            "DEPOSITENTRY",
            "EEXPENSESITEM",
            "EPPAYMENTITEM",
            "EXCHANGERATEENTRY",
            "EXPENSEADJUSTMENTSITEM",
            "FUNDSTRANSFERENTRY",
            "GLDETAIL",
            "GLENTRY",
            "GLRESOLVE",
            "INVDOCUMENTENTRY",
            "INVPRICELISTENTRY",
            "OTHERRECEIPTSENTRY",
            "PODOCUMENTENTRY",
            "POPRICELISTENTRY",
            "PSADOCUMENTENTRY",
            "RECURDOCUMENTENTRY",
            "RECURGLENTRY",
            "REVRECSCHEDULEENTRY",
            "REVRECSCHEDULEENTRYTASK",
            "SODOCUMENTENTRY",
            "SOPRICELISTENTRY",
            "STKITDOCUMENTENTRY",
            "TIMESHEETENTRY",
            "TRANSTMPLENTRY",
            "UOMDETAIL"
        };
        /// <summary>
        /// TABLE:COLUMN pairs naming key columns. A table listed here gets its keys only from these
        /// pairs; any other table treats its first field as the key.
        /// </summary>
        private static string[] keyColumns = new string[]
        {
            "AISLE:AISLEID",
            "ALLOCATION:ALLOCATIONID",
            "APBILLPAYMENT:PAYITEMKEY",
            "BIN:BINID",
            "BUDGETHEADER:BUDGETID",
            "CLASS:CLASSID",
            "CREDITCARD:CARDID",
            "CUSTOMER:CUSTOMERID",
            "EEACCOUNTLABEL:ACCOUNTLABEL",
            "EMPLOYEE:EMPLOYEEID",
            "EXPENSEPAYMENTTYPE:NAME",
            "GAAPADJJRNL:TITLE",
            "GLACCOUNT:ACCOUNTNO",
            "GLACCTGRP:NAME",
            "ICROW:ROWKEY",
            "INVPRICELIST:NAME",
            "ITEM:ITEMID",
            "JOURNAL:TITLE",
            "POPRICELIST:NAME",
            "POSITIONSKILL:NAME",
            "PRODUCTLINE:PRODUCTLINEID",
            "PROJECT:PROJECTID",
            "SOPRICELIST:NAME",
            "STATACCOUNT:ACCOUNTNO",
            "STATJOURNAL:TITLE",
            "TRANSACTIONRULE:NAME",
            "TRXCURRENCIES:CODE",
            "UOM:NAME",
            "USERADJJRNL:TITLE",
            "VENDOR:VENDORID",
            "WAREHOUSE:LOCATIONID"
        };
        /// <summary>
        /// Column list from the last vET run. vET resets it to null before each request, so a run
        /// that throws leaves it null rather than stale.
        /// </summary>
        public static cia8B3.vAm<cia8B3.vWK> cad;

        /// <summary>
        /// Takes the first code that is set, checking errorcode, then operrorcode, then
        /// resulterrorcode, and pairs it with the two descriptions of the same level. Example: code
        /// E1 with descriptions "Bad field" and "Check name" gives "[E1] Bad field. Check name.".
        /// With no code set, the empty initial text is returned.
        /// </summary>
        public static string P(cia8B3.vWK item)
        {
            string text = "";
            if (!cia20A.vBf.uH(item.GetAttr("errorcode")))
            {
                text = string.Concat(new string[]
                {
                    "[",
                    item.GetAttr("errorcode"),
                    "] ",
                    item.GetAttr("errordesc1"),
                    ". ",
                    item.GetAttr("errordesc2"),
                    "."
                });
            }
            else if (!cia20A.vBf.uH(item.GetAttr("operrorcode")))
            {
                text = string.Concat(new string[]
                {
                    "[",
                    item.GetAttr("operrorcode"),
                    "] ",
                    item.GetAttr("operrordesc1"),
                    ". ",
                    item.GetAttr("operrordesc2"),
                    "."
                });
            }
            else if (!cia20A.vBf.uH(item.GetAttr("resulterrorcode")))
            {
                text = string.Concat(new string[]
                {
                    "[",
                    item.GetAttr("resulterrorcode"),
                    "] ",
                    item.GetAttr("resulterrordesc1"),
                    ". ",
                    item.GetAttr("resulterrordesc2"),
                    "."
                });
            }
            return text;
        }

        /// <summary>
        /// Scans the raw response text for an errorno tag. If one is found, it parses the response
        /// with a mapping that covers all three error levels and throws vuK with P's message. If
        /// none is found, it returns and the caller goes on.
        /// </summary>
        public void G(string b, cia8B3.vuQ context)
        {
            // A response whose only error number is "readMore failed" still contains <errorno>,
            // but the second test lets it pass without throwing.
            if (b.IndexOf("<errorno>") > -1 && b.IndexOf("<errorno>readMore failed</errorno>") == -1)
            {
                cia8B3.vgv parser = new cia8B3.vgv(context);
                cia8B3.vAE mapping = new cia8B3.vAE();
                mapping.b("/response" + vEI.r, "errorcode");
                mapping.b("/response" + vEI.o, "errordesc1");
                mapping.b("/response" + vEI.cab, "errordesc2");
                mapping.b("/response/operation" + vEI.r, "operrorcode");
                mapping.b("/response/operation" + vEI.o, "operrordesc1");
                mapping.b("/response/operation" + vEI.cab, "operrordesc2");
                mapping.b("/response/operation/result" + vEI.r, "resulterrorcode");
                mapping.b("/response/operation/result" + vEI.o, "resulterrordesc1");
                mapping.b("/response/operation/result" + vEI.cab, "resulterrordesc2");
                parser.b(mapping, "/", false);
                parser.e(b);
                parser.c();
                // Only the first parsed item feeds the message, so P's level order decides which
                // error is reported.
                throw new cia8B3.vuK("IntacctError", vEI.P(parser.X().b(0)));
            }
        }

        /// <summary>
        /// Normalizes a field or table name. Dots become underscores and the text is lowercased;
        /// vDK.h and vDK.X then rebuild it with ToUpper applied to the leading piece. If a '#'
        /// occurs, the vDK.h piece ending at the last '#' is kept and NUM is appended.
        /// </summary>
        public string O(string s)
        {
            string text = s.Replace(".", "_").ToLower();
            text = cia1E21.vDK.h(text, 0, 1).ToUpper() + cia1E21.vDK.X(text, 1);
            int num = text.LastIndexOf("#");
            if (num > -1)
            {
                text = cia1E21.vDK.h(text, 0, num) + "NUM";
            }
            return text;
        }

        /// <summary>
        /// Returns the context's connectionid only when vBf.m accepts the value read from the
        /// context; otherwise it returns null, and gW passes that to caf's constructor.
        /// </summary>
        public string F(cia8B3.vuQ context)
        {
            string result = null;
            if (cia20A.vBf.m(context.go(""), false))
            {
                result = context.go("connectionid");
            }
            return result;
        }

        /// <summary>
        /// Linear search that returns the first index that matches, or -1. An exact Equals always
        /// counts; when isStrict is false, a vDK.y match also counts, and it is tested first.
        /// </summary>
        public int K(string[] array, string value, bool isStrict)
        {
            int i = 0;
            while (i < array.Length)
            {
                if (!isStrict && cia1E21.vDK.y(value, array[i]))
                {
                    return i;
                }
                if (value.Equals(array[i]))
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Turns parsed field records into column items for the table name. For each record it sets
        /// column attributes on the context, copies the current item into a new one and adds it to
        /// the list. Throws vuK when no records came back.
        /// </summary>
        public cia8B3.vAm<cia8B3.vWK> b(cia8B3.vuQ context, string name, cia8B3.vAm<cia8B3.vWK> returnedValues)
        {
            cia8B3.vAm<cia8B3.vWK> columns = new cia8B3.vAm<cia8B3.vWK>();
            bool hasKeyList = this.h(name);
            if (returnedValues.D() == 0)
            {
                throw new cia8B3.vuK("IntacctException", "There was no data in the table (" + name + ").");
            }
            for (int i = 0; i < returnedValues.D(); i++)
            {
                cia8B3.vWK field = returnedValues.b(i);
                string attr = field.GetAttr("ColumnName");
                // Worked case: for CUSTOMER, h finds CUSTOMER:CUSTOMERID, so only CUSTOMERID is a
                // key, even if it is not the first field. For a table with no keyColumns entry,
                // field index 0 is the key.
                bool isKey = hasKeyList ? this.N(name, attr) : (i == 0);
                // The first record is always the delete key, whether or not it is the key column.
                bool isDeleteKey = i == 0;
                // A column is skipped when vDK.y matches its name against RECORD_URL, or when its
                // TABLE:COLUMN pair is in A.
                if (!cia1E21.vDK.y(attr, "RECORD_URL") && this.K(vEI.A, name + ":" + attr, false) < 0)
                {
                    string dataType = field.GetAttr("DataType");
                    string isReadOnly = field.GetAttr("isReadOnly");
                    string description = field.GetAttr("description");
                    // The stored column name is normalized by O, and other:internalName keeps the
                    // raw name.
                    context.AA("columnname", this.O(attr));
                    context.AA("tablename", name);
                    context.AA("iskey", string.Concat(isKey));
                    context.AA("systemdatatype", this.V(dataType, isKey));
                    context.AA("isreadonly", isReadOnly);
                    context.AA("description", description);
                    context.AA("other:internalName", attr);
                    context.AA("other:isDeleteKey", string.Concat(isDeleteKey));
                    // gS supplies the item, and it copies the attributes set above from gJ(); gA
                    // is called only after the copy is added.
                    cia8B3.vWK column = context.gS();
                    column.CopyFrom(context.gJ());
                    columns.Add(column);
                    context.gA();
                }
            }
            return columns;
        }

        /// <summary>
        /// True when any keyColumns entry matches name under vDK.y; the entry is first cut by vDK.h
        /// at the index of its ':'.
        /// </summary>
        private bool h(string name)
        {
            string[] array = vEI.keyColumns;
            for (int i = 0; i < array.Length; i++)
            {
                string text = array[i];
                if (cia1E21.vDK.y(name, cia1E21.vDK.h(text, 0, text.IndexOf(":"))))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when name:attribute appears in keyColumns under K's non-strict matching.
        /// </summary>
        private bool N(string name, string attribute)
        {
            return this.K(vEI.keyColumns, name + ":" + attribute, false) > -1;
        }

        /// <summary>
        /// Key columns are typed as string whatever their declared type; other columns go through
        /// a.
        /// </summary>
        public string V(string b, bool c)
        {
            string result;
            if (c)
            {
                result = "string";
            }
            else
            {
                result = this.a(b);
            }
            return result;
        }

        /// <summary>
        /// Maps a declared type through vDK.y: number becomes double, integer becomes long, and any
        /// other value is returned unchanged.
        /// </summary>
        public string a(string cdtype)
        {
            string result;
            if (cia1E21.vDK.y(cdtype, "number"))
            {
                result = "double";
            }
            else if (cia1E21.vDK.y(cdtype, "integer"))
            {
                result = "long";
            }
            else
            {
                result = cdtype;
            }
            return result;
        }

        /// <summary>
        /// This and the IK callbacks below, down to W, have empty bodies, so those calls have no
        /// effect here; C is the callback that acts.
        /// </summary>
        public void ML(int i, string s)
        {
        }

        public void p(string s, int i, string T)
        {
        }

        public void Mu(int i, string s)
        {
        }

        public void nd(int i)
        {
        }

        public void MT(int i, string s)
        {
        }

        public void MC(string s, string T)
        {
        }

        public void MH(string s, bool[] b)
        {
        }

        public void u(byte[] data, string s, string E, string z, bool[] B)
        {
        }

        public void no(string odata_context)
        {
        }

        public void n(string value, string iname, string index, string datatype, string cname, bool complex)
        {
        }

        public void nk(int i)
        {
        }

        public void W(string s, int i, string T)
        {
        }

        /// <summary>
        /// Acts only when s is 1. It feeds the chunk to the decoder and forwards the decoded result
        /// to i or Y according to cag. A vuK is kept in lastError; other exceptions propagate to
        /// the caller.
        /// </summary>
        public void C(int s, long i, int e, byte[] data)
        {
            if (s == 1)
            {
                try
                {
                    this.decoder.l(data);
                    if (this.cag)
                    {
                        this.i.y(this.decoder.I());
                    }
                    else
                    {
                        this.Y.e(this.decoder.I());
                    }
                }
                catch (cia8B3.vuK ex)
                {
                    this.lastError = ex;
                }
            }
        }

        /// <summary>
        /// Registers obj on caf as its IK handler. The cast throws InvalidCastException if obj does
        /// not implement IK.
        /// </summary>
        public void G(object obj)
        {
            this.caf.G((cia8B3.IK)obj);
        }

        #endregion
    }

    /// <summary>
    /// Sends an INSERT, UPDATE or DELETE request taken from the context's data and url. It checks
    /// the response for errors, then maps the result status through Y.
    /// </summary>
    internal class vEf : vEI, cia8B3.In 
    {
        #region Runtime Code

        public void nv(cia8B3.vuQ context)
        {
            this.cah = context;
            this.cag = false;
            this.caf = new cia8B3.vgj();
            this.Y = new cia8B3.vgv(this.cah);
            cia8B3.vAE mapping = new cia8B3.vAE();
            this.gW();
            // When vBf.j() returns true, vn receives the context and the platform HTTP client
            // setting is added; this happens before data and url are applied.
            if (cia20A.vBf.j())
            {
                cia20A.vBf.vn(this.cah, null);
                this.caf.U("UsePlatformHTTPClient=true");
            }
            this.caf.K(this.cah.go("data"));
            this.caf.m(this.cah.go("url"));
            string response = this.caf.X();
            // The error check runs before the status mapping is set up, so an error response
            // throws and Y never maps it.
            this.G(response, this.cah);
            mapping.b(vEI.e, "status");
            this.Y.b(mapping, vEI.y, false);
            this.Y.c();
        }

        public string Av()
        {
            string info = this.G();
            return info;
        }

        /// <summary>
        /// Virtual, so a derived handler can return a different descriptor through Av.
        /// </summary>
        protected internal virtual string G()
        {
            string info = "<rsb:info desc='Performs an INSERT, UPDATE, or DELETE operation on the Intacct data.'>" + vEI.U + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=URL                   desc='The URL of the Intacct server.'/><input name=Data                  desc='The POST data of the operation.'/><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return info;
        }

        #endregion
    }

    /// <summary>
    /// Column-listing worker. It sends the request built by vEj, parses each field node into name,
    /// type, read-only flag and description, and stores the column items that b builds in vEI.cad.
    /// </summary>
    internal class vET : vEI, cia8B3.In 
    {
        #region Runtime Code

        public void nv(cia8B3.vuQ context)
        {
            this.cah = context;
            this.cag = false;
            this.Y = new cia8B3.vgv(this.cah);
            this.gW();
            // Registers this object as caf's IK handler, so response bytes reach C and, with cag
            // false, go to Y.
            this.G(this);
            if (cia20A.vBf.j())
            {
                cia20A.vBf.vn(this.cah, null);
                this.caf.U("UsePlatformHTTPClient=true");
            }
            // The table name is normalized by O before b uses it for the key and exclusion
            // lookups.
            string name = this.O(context.go("TableName"));
            vEI.cad = null;
            this.Y.h('.');
            cia8B3.vAE mapping = null;
            mapping = new cia8B3.vAE();
            mapping.b(vEI.d + "/Name", "ColumnName");
            mapping.b(vEI.d + "/externalDataName", "DataType");
            mapping.b(vEI.d + "/isReadOnly", "isReadOnly");
            mapping.b(vEI.d + "/Description", "Description");
            // Records are taken at each field node d; the attribute paths above are relative to
            // that same node.
            this.Y.b(mapping, vEI.d, false);
            this.caf.K(this.cah.go("data"));
            this.caf.m(this.cah.go("url"));
            this.G(this.caf.X(), this.cah);
            // Y.m() supplies the parsed field records. If b throws because there are none, cad
            // stays null.
            vEI.cad = this.b(this.cah, name, this.Y.m());
        }

        public string Av()
        {
            string info = this.w();
            return info;
        }

        protected internal virtual string w()
        {
            string info = "<rsb:info desc='Gets fields from the specified entity on the Intacct server.'>" + vEI.U + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=URL                   desc='The URL of the Intacct server.'/><input name=Data                  desc='The XML request to inspect the Intacct entity.'/><input name=TableName             desc='The table (entity) to get the columns (fields) for.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return info;
        }

        #endregion
    }

    /// <summary>
    /// Row-reading worker. It maps the requested columns, reads the response rows through vEP, and
    /// as the En callback emits rows up to the limit, stamping each one with a rows@next count
    /// while more pages remain.
    /// </summary>
    internal class vEE : vEI, cia8B3.In, cia8B3.gz 
    {
        #region Runtime Code

        private int pushedRows;
        private int limit;
        private bool hasMore;

        public void nv(cia8B3.vuQ context)
        {
            this.cah = context;
            // true sends decoded bytes in C to the vEP reader i rather than to Y.
            this.cag = true;
            this.i = new vEP(this.cah);
            cia8B3.vAE mapping = new cia8B3.vAE();
            this.gW();
            this.G(this);
            if (cia20A.vBf.j())
            {
                cia20A.vBf.vn(this.cah, null);
                this.caf.U("UsePlatformHTTPClient=true");
            }
            string name = this.cah.go("TableName");
            try
            {
                this.i.I(true);
                this.pushedRows = cia20A.vBf.um(this.cah.go("PushedRows"));
                this.limit = cia20A.vBf.um(this.cah.go("Limit"));
                // Column mapping has to be built before i.e receives it, and i.a(this) comes
                // before i.y() runs the read.
                this.AddColumns(mapping, vEI.bzz);
                this.i.a(this);
                this.i.e(mapping, vEI.bzz, false);
                this.caf.K(this.cah.go("data"));
                this.caf.m(this.cah.go("url"));
                // Exactly 100 returned items mark a full page, and only then are further pages
                // signalled. Example: 100 items set hasMore to true; 37 items set it to false, so
                // no row gets rows@next and paging stops.
                this.hasMore = (this.i.V().D() == 100);
                this.i.y();
            }
            catch (Exception ex)
            {
                // When the body is not JSON, it is passed through a fresh vEI's G. G throws the
                // service's own error message if there are error tags; otherwise no rows result
                // and hasMore is false.
                if (ex.Message.Equals("Invalid JSON markup."))
                {
                    new vEI().G(this.caf.X(), this.cah);
                }
                else
                {
                    // Any other failure is wrapped in vBK.
                    throw new cia8B3.vBK(ex);
                }
                this.hasMore = false;
            }
        }

        /// <summary>
        /// Adds one mapping per comma-separated column. The path is h plus the name in brackets,
        /// with '/' turned into '.', and the target is the O-normalized name. Example: ITEM/NAME
        /// gives the path /[ITEM.NAME].
        /// </summary>
        private void AddColumns(cia8B3.vAE mapping, string h)
        {
            foreach (string text in cia20A.vBf.R(this.cah.go("columns"), true, ','))
            {
                mapping.Add(h + "[" + text.Replace("/", ".") + "]", this.O(text));
            }
        }

        /// <summary>
        /// Row callback. When limit is negative or pushedRows is below it, the count is
        /// incremented, rows@next is set to the new count if hasMore, and gA is called; rows past
        /// the limit get none of this. Example: limit 250 and pushedRows 200 let rows 201 to 250
        /// through, and the last one carries rows@next 250.
        /// </summary>
        public void En(cia8B3.vuQ context)
        {
            int num = this.limit;
            if (num < 0 || this.pushedRows < num)
            {
                this.pushedRows++;
                if (this.hasMore)
                {
                    context.gJ().SetAttr("rows@next", string.Concat(this.pushedRows));
                }
                context.gA();
            }
        }

        public string Av()
        {
            string info = this.b();
            return info;
        }

        /// <summary>
        /// Virtual descriptor that lists the inputs this worker reads, including Limit, PushedRows
        /// and Columns, and its rows@next output.
        /// </summary>
        protected internal virtual string b()
        {
            string info = "<rsb:info desc='Gets items from the specified entity on the Intacct server.'>" + vEI.U + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=URL                   desc='The URL of the Intacct server.'/><input name=Data                  desc='The POST data required to get the items from the entity.'/><input name=Limit                 desc='The maximum number of items to return from the entity.'/><input name=PushedRows            desc='The total number of items retrieved from the entity so far.'/><input name=TableName             desc='The table (entity) to get the items for.' /><input name=Columns               desc='The columns being selected.' /><output name=rows@next            desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return info;
        }
        #endregion
    }
}
