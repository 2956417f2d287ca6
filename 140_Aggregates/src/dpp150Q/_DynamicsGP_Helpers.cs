/*
 * Prepares calls to a web service for one table and shapes their XML. KNz copies settings from the
 * "_connection" item of the "language.service" object onto a request item. KwX builds that
 * request, reuses or renews a login token cached on the connection, and reads a record by key. KwK
 * turns input attributes that match known columns into one XML element for the table's entity.
 * KwX.I(Kaf) must run first, because it fills every field the other KwX members read.
 */
namespace dpp150Q {
    using System;
    
    internal class KNz {
        /// <summary>
        /// Each attribute is copied only when KbK.lB on its value returns false, so otherwise
        /// target keeps its own value. "Location" and "InternalConfig" are written under lower-case
        /// names and "httptestfile" under "__httptestfile". KbK.lb(target, connection) runs after
        /// companyid and before Location.
        /// </summary>
        public static void p(Kaf context, KjK target) {
            KQv languageService = ((KQv)(context.XS("language.service")));
            KjK connection = languageService.Uh("_connection");
            
            if (!KbK.lB(connection.GetAttr("user"))) {
                target.SetAttr("user", connection.GetAttr("user"));
            }
            
            if (!KbK.lB(connection.GetAttr("password"))) {
                target.SetAttr("password", connection.GetAttr("password"));
            }
            
            if (!KbK.lB(connection.GetAttr("url"))) {
                target.SetAttr("url", connection.GetAttr("url"));
            }
            
            if (!KbK.lB(connection.GetAttr("companyid"))) {
                target.SetAttr("companyid", connection.GetAttr("companyid"));
            }
            KbK.lb(target, connection);
            
            if (!KbK.lB(connection.GetAttr("Location"))) {
                target.SetAttr("location", connection.GetAttr("Location"));
            }
            
            if (!KbK.lB(connection.GetAttr("InternalConfig"))) {
                target.SetAttr("internalconfig", connection.GetAttr("InternalConfig"));
            }
            
            if (!KbK.lB(connection.GetAttr("httptestfile"))) {
                target.SetAttr("__httptestfile", connection.GetAttr("httptestfile"));
            }
        }
        
        /// <summary>
        /// KwK.Ym puts this value on its column request as "connectionobject".
        /// </summary>
        public static string p(Kaf context) {
            KQv languageService = ((KQv)(context.XS("language.service")));
            KjK connection = languageService.Uh("_connection");
            string connectionObject = connection.GetAttr("connectionobject");
            return connectionObject;
        }
    }

    internal class KwX {
        
        /// <summary>
        /// The context passed to I(Kaf), later cast to Kam to make the service calls.
        /// </summary>
        protected internal Kaf d;
        
        /// <summary>
        /// Request item created from d.UP(); connection settings and login tokens are written onto
        /// it.
        /// </summary>
        protected internal KjK X;
        
        protected internal KQv F;
        
        /// <summary>
        /// Connection item that also caches the login results between calls.
        /// </summary>
        protected internal KjK cgy;
        
        protected internal KjK R;
        
        /// <summary>
        /// Table name read from the "_query" item.
        /// </summary>
        protected internal string m;
        
        /// <summary>
        /// Names of the service operations, one string per kind of call.
        /// </summary>
        protected internal string s = "dynamicsgpLogin";
        
        protected internal string b = "dynamicsgpGetRecordList";
        
        protected internal string Q = "dynamicsgpGetRecordByKey";
        
        protected internal string K = "dynamicsgpDeleteRecord";
        
        protected internal string cgx = "dynamicsgpCreateRecord";
        
        protected internal string t = "dynamicsgpUpdateRecord";
        
        protected internal string e = "dynamicsgpadoGetTableColumns";
        
        /// <summary>
        /// In H and A, {0} is the entity name and appears twice, so each extra character of the
        /// name adds 2 to the formatted length that I(string, string) uses.
        /// </summary>
        protected internal static string H = "<Get{0}ByKeyResponse xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\"><Get{0}ByKeyResult xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">";
        
        protected internal static string A = "</Get{0}ByKeyResult></Get{0}ByKeyResponse>";
        
        /// <summary>
        /// Its {0} is an element name and {1} its body; it declares the same "a" prefix that KwK.Ym
        /// writes.
        /// </summary>
        protected internal static string j = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";
        
        /// <summary>
        /// The order matters: X gets its attributes from context.Un() and the connection before
        /// EnsureLogin writes token attributes onto it.
        /// </summary>
        protected internal void I(Kaf context) {
            this.d = context;
            this.X = context.UP();
            KbK.dL(context.Un(), this.X, false);
            // add in all of the connection information to the web service's connection so that it can use it
            KNz.p(context, this.X);
            this.F = ((KQv)(context.XS("language.service")));
            this.cgy = this.F.Uh("_connection");
            this.R = this.F.Uh("_query");
            this.m = this.R.GetAttr("table");
            this.EnsureLogin();
        }
        
        private void EnsureLogin() {
            // login to the web service and store identifier for all of our web service calls to use
            string identifier = this.cgy.GetAttr("_identifier");
            string issuerEntropy = this.cgy.GetAttr("_issuerentropy");
            string securityContext = this.cgy.GetAttr("_securitycontext");
            string tokenId = this.cgy.GetAttr("_tokenId");
            string expires = this.cgy.GetAttr("_expires");
            string now = KUw.b().u("");
            // A new login runs when KbK.lB(expires) is true or when now sorts after expires. This
            // is a plain string CompareTo, so both values need the same sortable layout.
            if (!(!KbK.lB(expires) && !(now.CompareTo(expires) > 0))) { 
                // Only the first result is read. Its values are cached on cgy, so later calls with
                // the same connection skip the login until the expiry passes.
                KjK[] loginResult = ((Kam)(this.d)).jP(new KNS(), this.X);
                identifier = loginResult[0].GetAttr("gp:identifier");
                issuerEntropy = loginResult[0].GetAttr("gp:issuerentropy");
                securityContext = loginResult[0].GetAttr("gp:securitycontext");
                tokenId = loginResult[0].GetAttr("gp:tokenid");
                expires = loginResult[0].GetAttr("gp:expires");
                this.cgy.SetAttr("_identifier", identifier);
                this.cgy.SetAttr("_issuerentropy", issuerEntropy);
                this.cgy.SetAttr("_securitycontext", securityContext);
                this.cgy.SetAttr("_tokenId", tokenId);
                this.cgy.SetAttr("_expires", expires);
            }
            // Cached or fresh, the tokens go onto X; expires is kept only on cgy.
            this.X.SetAttr("identifier", identifier);
            this.X.SetAttr("issuerentropy", issuerEntropy);
            this.X.SetAttr("securitycontext", securityContext);
            this.X.SetAttr("tokenId", tokenId);
        } // end of method EnsureLogin
        
        /// <summary>
        /// The lengths of H and A, formatted with entityName, are passed as counts to Kgw.J and
        /// Kgw.r to trim the raw response before it is returned.
        /// </summary>
        protected internal string I(string id, string entityName) {
            this.X.SetAttr("id", id);
            KjK[] results = ((Kam)(this.d)).jP(new KNv(), this.X);
            string response = results[0].GetAttr("gp:response");
            response = Kgw.J(response, string.Format(KwX.H, entityName).Length);
            response = Kgw.r(response, 0, (response.Length - string.Format(KwX.A, entityName).Length));
            string result = response;
            return result;
        } // end of method I
    }

    internal class KwK : KwX, li, NQ {
        
        /// <summary>
        /// columnInfos and columnList are both filled only by YO, one entry each per column, so
        /// their indexes stay aligned.
        /// </summary>
        private KgX columnInfos = new KgX();
        
        private KgU<KjK> columnList = new KgU<KjK>();
        
        public void Ym(Kaf context) {
            // This must come first because it sets d, which the BS call below uses.
            I(context);
            string table = context.XY("table");
            string entityName;
            Kgz builder = new Kgz();
            KjK request;
            KjK input;
            string[] inputNames;
            KgU<fz> parameters;
            int index;
            string inputName;
            int column;
            Kyj columnInfo;
            mH value;
            fz parameter;
            KwQ writer;
            if (KbK.lB(table)) {
                throw new KUm("The table must be specified in this procedure.");
            }
            // The second count is table.Length - 1; for a five-character table it is 4.
            entityName = Kgw.r(table, 0, (table.Length - 1));
            request = context.UP();
            // add in all of the connection information to the web service's connection so that it can use it
            request.SetAttr("connectionobject", KNz.p(context));
            request.SetAttr("query:table", table);
            ((Kam)(this.d)).BS(new lU(), request, this);
            input = context.Un();
            inputNames = input.ListAttrs();
            parameters = new KgU<fz>();
            // An input name that matches several column entries adds one parameter per match.
            // Input names that match no column are dropped.
            for (index = 0; (index < inputNames.Length); index = (index + 1)) {
                inputName = inputNames[index];
                for (column = 0; (column < this.columnInfos.g()); column = (column + 1)) {
                    columnInfo = ((Kyj)(this.columnInfos.H(column)));
                    if (Kgw.o(inputName, columnInfo.J("columnname"))) {
                        value = new mH(input.GetAttr(inputName), ((Ha)(1)));
                        parameter = new fz(inputName, "", value);
                        parameters.Add(parameter);
                    }
                }
            }
            // The writer is given the full column list, while parameters carries only the matched
            // inputs.
            writer = new KwQ();
            writer.I(this.columnList);
            // The "a:" prefix is not declared here, so the element relies on a surrounding scope
            // that declares it, as template j does.
            builder.SA("<a:").SA(entityName).SA(">");
            builder.SA(writer.t(parameters, null, true));
            builder.SA("</a:").SA(entityName).SA(">");
            // The XML is emitted as "line" before context.UO() is called.
            context.jn("line", builder.ToString());
            context.UO();
        } // end of method Ym
        
        /// <summary>
        /// Always returns null.
        /// </summary>
        public string qW() {
            string result = null;
            return result;
        } // end of method qW
        
        /// <summary>
        /// A column that is not a KjR throws InvalidCastException here, before either list changes.
        /// </summary>
        public void YO(KjK column) {
            Kyj columnInfo = ((KjR)(column)).p();
            this.columnInfos.Add(columnInfo);
            this.columnList.Add(column);
        } // end of method YO
    }

    internal class KwR : wt {
        
        /// <summary>
        /// Both overrides forward to this instance and return its results unchanged.
        /// </summary>
        private KwQ writer = new KwQ();
        
        public override KgU<string> qC() {
            KgU<string> columns = writer.qC();
            return columns;
        }
        
        public override string iS(string text, SD options) {
            string result = writer.iS(text, options);
            return result;
        }
    }
}
