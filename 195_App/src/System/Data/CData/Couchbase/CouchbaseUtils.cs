/*
 * Holds per-statement Couchbase state and shared helpers: the query base, properties, connection,
 * result set and row buffer, plus static metadata keys and id and name utilities. Always validates
 * the properties through the factory and checks the server version once, caching its capability
 * flags in the connection's type info; Setup only reads properties that were already prepared.
 * Reading results follows CreateResultSet, which sets the iterator key and reloads stored state,
 * then InitResults, which executes and stores under that key, then ReadRows and CleanupResults.
 * Child document ids extend the parent id with '$' segments, which ExtractIdWithFallback splits
 * apart.
 */
namespace System.Data.CData.Couchbase {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.CData.Common;

	internal class CouchbaseUtils {
	
	    protected internal IQueryBase QueryBase;
        protected internal CBridgeProperties Props;
        protected internal CouchbaseResult Rs;
        protected internal CouchbaseRowBuffer Buffer;
        protected internal CouchbaseConnection Data;
        protected internal bool analytics;
        /// <summary>
        /// True unless UseTransactions equals the Never constant, which the factory writes in
        /// exactly that casing.
        /// </summary>
        protected internal bool transactions;
        /// <summary>
        /// Whether the server supports collections, taken from the ServerSupportsCollections
        /// property.
        /// </summary>
        protected internal bool qc;
	
	    /// <summary>
	    /// Reads already-normalized properties without calling the factory. A CDataException from
	    /// the lookup is swallowed, so fields assigned before the failure keep their values and the
	    /// rest stay at their defaults.
	    /// </summary>
	    public void Setup(IQueryBase sw,CBridgeProperties cp) {
	    	QueryBase=sw;
	    	Props=cp;
	    	try {
	    	    Data=(CouchbaseConnection) QueryBase.Lookup("connection");
                analytics = Util.IsEq(Props.SubProperty("CouchbaseService"), "Analytics");
			    transactions = !Props.SubProperty("UseTransactions").Equals(UseTransactionsNever);
                qc = Util.ParseBool(Props.SubProperty("ServerSupportsCollections"), false);
		     } catch (CDataException) {
		     }
        }
	
	    /// <summary>
	    /// Runs the full factory validation, then determines the server capabilities. The version
	    /// query runs only when no pretty flag is cached in the connection's type info; afterwards
	    /// both flags are copied into the properties.
	    /// </summary>
	    public void Always(IQueryBase sw) {
	    	QueryBase = sw;
	    	Props = QueryBase.Properties ();
		    Data = CouchbaseAnalyticsSyntaxFactory.Create(QueryBase, Props);
	    	this.analytics = Util.IsEq(Props.SubProperty("CouchbaseService"), "Analytics");
		    this.transactions = !Props.SubProperty("UseTransactions").Equals(UseTransactionsNever);
            string fish = Data.TypeInfo(_serverSupportsPretty);
            string fc = Data.TypeInfo(_serverSupportsCollections);

            if (Util.IsEmpty(fish)) {
                CBridgeProperties[] cp = sw.Select(new SysInfoStatement(), Props);

                if (cp.Length > 0) {
                    String verr = cp [0].SubProperty ("implementationVersion");
                    // An implementation version such as "4.5.2-xyz" has its third part cut at '-',
                    // giving major 4, minor 5 and point 2. Unparseable parts count as 0.
                    String[] vnos = Util.Tokenize(verr, '.');
                    if (vnos [2].Contains("-")) {
                        vnos [2] = vnos [2].Substring (0, vnos [2].IndexOf('-'));
                    }
                    int major = Util.ParseInt (vnos [0], 0);
                    int minor = Util.ParseInt (vnos [1], 0);
                    int point = Util.ParseInt (vnos [2], 0);

                    // Pretty output needs version 4.5 or later, so 4.4 gives false and 4.5 or 5.0
                    // give true. Collections need major version 7 or later.
                    bool serverSupportsPretty = major > 4 || (major == 4 && !(minor < 5));
                    bool serverSupportsCollections = major >= 7;

                    bool isEnterprise = Util.ParseBool(cp [0].SubProperty("isEnterprise"), false);
                    bool useInfer = Util.IsEq(Props.SubProperty("TypeDetectionScheme"), "infer");
                    // INFER needs both an Enterprise server and version 4.5 or later; either
                    // failure throws before anything is cached.
                    if (useInfer) {
                        if (!isEnterprise) {
                            throw new CDataException ("Couchbase", "Please use another TypeDetectionScheme, INFER is not available on non-Enterprise versions of Couchbase");
                        }
                        if (!(major >= 4 && (major > 4 || (!(minor < 5))))) {
                            throw new CDataException ("Couchbase", "Please use another TypeDetectionScheme, INFER is not available before Couchbase 4.5");
                        }
                    }
                    bool exposeTTL = Util.ParseBool(Props.SubProperty("ExposeTTL"), false);
		            bool isN1QL = Util.IsEq(Props.SubProperty("CouchbaseService"), "N1QL");

                    if (exposeTTL) {
                        if (!isN1QL) {
                            throw new CDataException ("Couchbase", "Must use N1QL when TTL support is enabled");
                        }
                        // TTL needs version 6.5.1 or later, so 6.5.0 throws and 6.5.1 or 7.0.0
                        // pass. Transactions further down need 7.0.0, and both features require
                        // the N1QL service.
                        if (!(major > 6 || (major == 6 && (minor > 5 || (minor == 5 && (!(point < 1))))))) {
                            throw new CDataException ("Couchbase", "Server does not fully support TTL. 6.5.1 required, " + verr + " found");
                        }
                    }

                    if (this.transactions) {
                        if (!isN1QL) {
                            throw new CDataException ("Couchbase", "Must use N1QL when transaction support is enabled");
                        }
                        if (!(major >= 7)) {
                            throw new CDataException ("Couchbase", "Server does not support Transactions. 7.0.0 required, " + verr + " found");
                        }
                    }

				    //save this information so we don't need to make the call again
				    fish = Util.AsString(serverSupportsPretty);
				    fc = Util.AsString(serverSupportsCollections);

			        // Failures while caching are ignored; the flags are still applied to the
			        // properties below, and the next connection simply queries the version again.
			        try {
                        //and save it to the cache
                        Data.SaveTypeInfo(_serverSupportsPretty, fish);
                        Data.SaveTypeInfo(_serverSupportsCollections, fc);
                    } catch (Exception) {}
			    } else {//sys info query failed
                    throw new CDataException("Couchbase", "Could not retrieve status information from server");
                }
            }
			
			Props.Property("ServerSupportsPretty", fish);
			Props.Property("ServerSupportsCollections", fc);
			qc = Util.ParseBool(fc, false);
	    }

		/// <summary>
		/// Note the argument order: the value is passed before the key to StoreTypeInfo.
		/// </summary>
		protected internal void WriteCache(String key,String value) {
			CBridgeConnection cbc=(CBridgeConnection) QueryBase.Lookup("connection");
			cbc.StoreTypeInfo(value,key);
		}
		
		/// <summary>
		/// Builds a six-column row headed "true", "0" and an empty string, then the three
		/// arguments. For example, RV("CREATED","1","k") gives ["true","0","","CREATED","1","k"].
		/// </summary>
		private ArrayList RV(String vn,string fc,String ft) {
			ArrayList columns=new ArrayList();
			columns.Add("true");
			columns.Add("0");
			columns.Add("");
			columns.Add(vn);
			columns.Add(fc);
			columns.Add(ft);
			return columns;
		}

		/// <summary>
		/// Builds the other row shape: "false", the three texts, "0", then the id. For example,
		/// RV("400","Could not insert row","Duplicate primary key",null) ends with "0" and null.
		/// </summary>
		private ArrayList RV(String vn,String cn,String tn,String id) {
			ArrayList columns=new ArrayList();
			columns.Add("false");
			columns.Add(vn);
			columns.Add(cn);
			columns.Add(tn);
			columns.Add("0");
			columns.Add(id);
			return columns;
		}

		protected internal bool IsChildTable(CBridgeProperties p) {
			bool mychild;
			if (!Util.IsEmpty (p.SubProperty ("@isschema"))) {
				mychild = false;
			} else if (!Util.IsEmpty(p.SubProperty(CouchbaseUtils._ischildtable))) {
				mychild = false;
			} else {
				mychild = true;
			}
			return mychild;
		}

        /// <summary>
        /// Turns key outcomes into result rows. A non-empty message marks failure. With a null pk,
        /// success reports each existing key as CREATED and failure gives one duplicate-key error.
        /// With parentpk -1, each pk is CREATED when it is present in existingKeys, otherwise it
        /// gets an error. Deletes report "1" when the pk starts with any existing key, so "k$2"
        /// counts under "k". Child inserts check only pk[0] and report parentpk as the count.
        /// </summary>
        protected internal List<ArrayList> Analyze(bool inserts, List<string> pk, int parentpk, IDictionary<String,String> existingKeys, String message) {
            bool nomessage = Util.IsEmpty(message);
            List<ArrayList> results = new List<ArrayList>();
            if (pk == null) {
            	if (nomessage) {
                	KeyEnumeration ine = Util.Keys<string, string>(existingKeys);
	            	while (ine.HasMoreElements()) {
                    	string ko = (String) ine.NextElement();
                    	results.Add (RV("CREATED", "1", ko));
	                }
                } else {
                	results.Add (RV ("400", "Could not insert row", "Duplicate primary key", null));
                }
            } else if (nomessage) {
                if (parentpk == -1) {
                    IEnumerator het = pk.GetEnumerator();
                    while (het.MoveNext()) {
                        string hp = (string) het.Current;
                        if (existingKeys.ContainsKey(hp)) {
                            results.Add(RV("CREATED", "1", hp));
                        } else {
                            results.Add(RV("400", "Could not insert row", "Duplicate primary key", hp));
                        }
                    }
                } else if (!inserts) {
                    IEnumerator hes = pk.GetEnumerator();
                    while (hes.MoveNext()) {
                        string hs = (string) hes.Current;
                        KeyEnumeration En = Util.Keys<string, string>(existingKeys);
                        Boolean found = false;
                        while (En.HasMoreElements()) {
                            if (hs.StartsWith((string) En.NextElement())) {
                                found = true;
                                break;
                            }
                        }
                        results.Add(RV("DELETED", found ? "1" : "0", hs));
                    }
                } else {
                    if (existingKeys.ContainsKey((string) pk [0])) {
                        results.Add(RV("CREATED", "" + parentpk, (string) pk [0]));
                    } else {
                        results.Add(RV("400", "Could not insert row", "Primary key does not correspond to any parent document", (string) pk [0]));
                    }
                }
            } else if (parentpk == -1) {
                IEnumerator l = pk.GetEnumerator();
                while (l.MoveNext()) {
                    string hps = (string) l.Current;
                    results.Add(RV("400", "Failed to create row", message, hps));
                }
            } else {
                results.Add(RV("400", "Failed to create child row", message, (string) pk [0]));
            }
            return results;
        }

        /// <summary>
        /// The iterator key joins the data source id and the server with ':'. It is written into
        /// the properties so InitResults and the error path in ReadRows store under the same key.
        /// Rs stays unchanged when nothing is stored under that key.
        /// </summary>
        protected internal void CreateResultSet() {
		    CBridgeBase bas = (CBridgeBase) QueryBase.Lookup("statestore");
		    String idkey = ConnectionHelper.DataSourceID (QueryBase, Props) + ":" + Props.SubProperty ("Server");
		    Props.Property("iteratorid", idkey);
		    CouchbaseStoreValue pro = (CouchbaseStoreValue) bas.Get(idkey);

			if (pro != null) {
			    Rs = pro.Value;
            }

			Buffer = (CouchbaseRowBuffer) bas.Get("rowbuffer");
        }

        /// <summary>
        /// Must follow CreateResultSet, which writes the iteratorid this method stores under.
        /// Timeout defaults to 60 and the buffer page size to 1000 when the properties do not
        /// parse.
        /// </summary>
        protected internal void InitResults(SqlStatement stmt) {
            Rs = QueryBase.Execute(stmt, Props);
			Rs.Fetch(1);
		    int timeout = Util.ParseInt(Props.SubProperty("Timeout"), 60);
            Rs.QueryTimeout(timeout);
            Rs.ConcurrencyControl(2);
            CBridgeBase bas = (CBridgeBase) QueryBase.Lookup("statestore");
            int pagesize = Util.ParseInt(Props.SubProperty("PageSize"), 1000);
            Buffer = new CouchbaseRowBuffer(pagesize,timeout);
            bas.Put("rowbuffer", Buffer);
            CouchbaseStoreValue P=new CouchbaseStoreValue();
            P.Value = Rs;
            bas.Put(Props.SubProperty("iteratorid"), P);
        }
        
        protected internal void ReadRows(int offset) {
            bool emptyset = false;
            try {
                while (Rs.Next()) {
                    CBridgeProperties res = Rs.Buffered ();
                    bool schemaStyle = Util.ParseBool(res.SubProperty("@isschema"), false);
                    if (!schemaStyle) {
                        emptyset = true;
                        break;
                    } else {
                        CBridgeProperties rp = QueryBase.NewRow();
                        rp.Partial = true;
                        rp.ColumnMap = res;
                        QueryBase.CommitRow ();
                    }
                }
            } catch (CDataException) {
                CBridgeBase bas=(CBridgeBase) QueryBase.Lookup("statestore");
				String key=Props.SubProperty("iteratorid");
				bas.Put(key,new CouchbaseStoreValue());
                throw;
            }
            
            if (emptyset) {
                Initializer ses = ((ISchemaHost) QueryBase).Structure();
                List<ArrayList> rows = Buffer.Rows ();
                int ri;
                for (ri = 0; ri < rows.Count; ri++) {
                    SchemaRow rp = new SchemaRow(true, new CBridgeCallResult(Buffer.Variable), new ArrayList(rows [ri]), null);
                    RemoteValue h = new RemoteValue (null, rp);
                    ses.Add(h);
                }

                // The buffer is cleared after its rows are handed over, so the next page starts
                // empty.
                Buffer.Clear();
                PageProvider pp=(PageProvider) QueryBase.Lookup("PAGEPROVIDER");
                pp.SetValue((offset+1)+"");
            }
        }

        protected internal void CleanupResults() {
            Rs.Close ();
		}

		
		/// <summary>
		/// Returns null when transactions are off. Otherwise it creates the transaction store once
		/// per connection state store under "couchbasetransaction" and returns the same object on
		/// later calls.
		/// </summary>
		protected internal CouchbaseCASConnectionStore TransactionStore() {
			PropertyStore phash;
		    CouchbaseCASConnectionStore props;

			if (!transactions) {
             	return null;
             } else {
				phash = ((CBridgeConnection) Data).StateStore();
                props = (CouchbaseCASConnectionStore) phash.Get("couchbasetransaction");
                if (props == null) {
                    props = new CouchbaseCASConnectionStore();
                    phash.Put("couchbasetransaction", props);
                }
			}
			return props;
        }

		/// <summary>
		/// INFER types are used only when the scheme is infer and the service is N1QL, so Analytics
		/// connections never use them.
		/// </summary>
		protected internal bool SupportsInferTypes() {
			bool ok = (Util.IsEq(Props.SubProperty("TypeDetectionScheme"), "infer") && Util.IsEq (Props.SubProperty ("CouchbaseService"), "n1ql"));
			return ok;
		}
		
		protected internal void RequireOption(String n, String option) {
			if (Util.IsEmpty(QueryBase.Option(option))) {
				throw new CDataException("Couchbase", n + " requires a " + option);
			}
		}
		
        /// <summary>
        /// Metadata keys read through md[...] and property keys. _strictequalsother and
        /// StrictComparisonFlavor hold the same key, and the StrictCompare* keys are the flags the
        /// factory resets and sets.
        /// </summary>
        public static readonly string _ttlother = "other:Bucket";
		public static readonly string _strictequalsother = "other:FlavorExpr";
        public static readonly string flavorvalue = "other:FlavorValue";
        public static readonly string isexternal = "other:IsExternal";
        public static readonly string _jsoname = "other:Field";
        public static readonly string synthetictable = "other:IsSynthetic";
        public static readonly string _pathname = "other:PathSpec";
        public static readonly string _ischildtable = "@ischildtable";
        public static readonly string childpahr = "other:ChildPath";
        public static readonly string otherly = "other:IsArray";
        public static readonly string IsTTLPK = "other:IsTTL";
        public static readonly string IsParentRef = "other:IsParentRef";
        public static readonly string _dname = "other:ViewDataType";
		public static readonly string viewkey = "other:IsViewKey";
		public static readonly string _scn = "other:Scope";
		public static readonly string _cn = "other:Collection";
        public static readonly string hammock = "other:Bucketname";
		public static readonly string StrictComparisonFlavor = "other:FlavorExpr";
        public static readonly string mjson = "other:Path";
        public static readonly string someother = "other:Dataverse";
        public static readonly string columnweb = "other:IsKey";
        public static readonly string StrictComparisonString = "StrictCompareString";
        public static readonly string StrictComparisonNumber = "StrictCompareNumber";
        public static readonly string StrictComparisonBoolean = "StrictCompareBoolean";
        public static readonly string StrictComparisonDate = "StrictCompareDate";
        
        public static readonly string _INSERTNULLS = "InsertNullValues";
        public static readonly string _UPDATENULLS = "UpdateNullValues";
        public static readonly string _serverSupportsPretty = "_serverSupportsPretty";
        public static readonly string _serverSupportsCollections = "_serverSupportsCollections";
        public static readonly string _serverSupportsViews = "_serverSupportsViews";
        
        public static readonly string UseTransactionsAlways = "Always";
        public static readonly string UseTransactionsExplicit = "Explicit";
        public static readonly string UseTransactionsNever = "Never";

		/// <summary>
		/// A column marked as a view key never counts as a key. Otherwise it counts when the
		/// metadata says it is a key, when the IsKey marker is "true", or when its path is the
		/// META(`TABLE_OR_ALIAS`).id expression.
		/// </summary>
		public static bool IsKeyValue(Metadata md) {
			bool b;
			if (Util.IsEq(md [viewkey], "true")) {
				b = false;
			} else {
				b = md.IsKey() || Util.IsEq(md [columnweb], "true") || Util.IsEq(md [mjson], "META(`TABLE_OR_ALIAS`).id");
			}
			return b;
		}
		
		public static bool IsTTL(Metadata md) {
			return Util.IsEq(md [IsTTLPK], "true");
		}
		
		public static bool IsParentReference(Metadata md) {
			return Util.IsEq(md [IsParentRef], "true");
		}
		
		/// <summary>
		/// Prefers the Field name and falls back to the Path when Field is empty.
		/// </summary>
		public static string Identifier(Metadata md) {
	        string s = md [_jsoname];
	        if (Util.IsEmpty(s)) {
                s = md [mjson];
			}
			return s;
	    }
		
        /// <summary>
        /// A null name yields the resolver's default name; a name the resolver cannot find is
        /// returned unchanged.
        /// </summary>
        public static BaseNameExpression Resolve(NameResolver resolver, BaseNameExpression name) {
        	BaseNameExpression equals;
            if (name == null) {
                equals = resolver.DefaultName();
            } else {
                BaseNameExpression found = resolver.Find(name.FullName());
                if (found == null) {
                    equals = name;
                } else {
                    equals = found;
                }
            }
            return equals;
        }

    	/// <summary>
    	/// Splits depth '$' segments off the end, right to left. For "k$1$2" with depth 2, the last
    	/// '$' (index 3) yields keys[2] "2", the next (index 1) yields keys[1] "1", and keys[0] is
    	/// "k". Returns null when fewer than depth '$' characters exist, and a depth of 0 returns
    	/// the whole id.
    	/// </summary>
    	public static String[] ExtractIdWithFallback(string idOrWithChildIndexes, int depth) {
	        String[] keys;
	        if (depth == 0) {
	            keys = new String[1];
	            keys [0] = idOrWithChildIndexes;
	        } else {
	            int end = idOrWithChildIndexes.Length;
	            keys = new String[depth + 1];
	            for (int i = depth; i > 0; i--) {
	                int dollar = idOrWithChildIndexes.LastIndexOf('$', end - 1);
	                if (dollar == -1) {
	                    return null;
                    }
	                keys [i] = Global.Mid(idOrWithChildIndexes, dollar + 1, end);
	                end = dollar;
                }
                keys[0] = Global.Mid(idOrWithChildIndexes, 0, end);
            }
            return keys;
        }

        /// <summary>
        /// Splits on the first '/' only: "a/b/c" gives ["a","b/c"], and text with no '/' gives one
        /// element.
        /// </summary>
        public static string[] SplitId(string d) {
            int idx = d.IndexOf('/');
            String[] ids;
            if (idx == -1) {
                ids = new String[1];
                ids[0] = d;
            } else {
                ids = new String[2];
                ids[0] = Global.Mid(d, 0, idx);
                ids[1] = Global.Mid(d, idx + 1);
            }
            return ids;
        }
        
        /// <summary>
        /// Rejoins at most the first two parts with '/', reversing SplitId.
        /// </summary>
        public static String FlattenDataspec(String[] datastore) {
			String datapath;
            if (datastore.Length == 1) {
                datapath = datastore [0];
            } else {
                datapath = datastore [0] + "/" + datastore [1];
            }
            return datapath;
        }

		public static String Quote(string s) {
            return "`" + s + "`";
        }

        /// <summary>
        /// The suffix goes in the middle: "" gives "DocumentId" and "_" gives "Document_Id"; the
        /// TTL and parent names below follow the same pattern.
        /// </summary>
        public static string DocumentIdKeyName(string suffix) {
            return "Document" + suffix + "Id";
        }
        
        public static string DocumentTTLKeyName(string suffix) {
        	return "Document" + suffix + "Expiration";
        }

        public static string DocumentParentKeyName(string suffix) {
            return "Document" + suffix + "Parent";
        }

        /// <summary>
        /// Empty input returns null. Otherwise the parsed name must have three parts and no schema,
        /// and the result is [name] or [dataverse, name]. Parser errors that are not CDataException
        /// are wrapped in one.
        /// </summary>
        public static string[] SplitDataverse(string spec) {
            if (Util.IsEmpty(spec)) {
                return null;
            }
            SqlTokenizer tokens = new SqlTokenizer(spec);
            try {
                BaseNameExpression tz = CouchbaseParser.Parse(tokens);
                if (!(tz.Parts().Length == 3 && tz.Schema() == null)) {
                    throw new CDataException("Couchbase", "Dataverse property must be set to `Dataverse`.`Scope` or `Dataverse`");
                }
                if (tz.Dataverse() == null) {
                    return new string[]{tz.Name()};
                } else {
                    return new string[]{tz.Dataverse(), tz.Name()};
                }
            } catch (CDataException) {
                throw;
            } catch (Exception ex) {
                throw new CDataException("Couchbase", Util.ErrorMessage(ex), ex);
            }
		}

        /// <summary>
        /// Shortens names longer than x and ends them with "_" plus the original length so the
        /// result is exactly x characters long. A 40-character name with x 30 keeps 27 characters
        /// and adds "_40"; x of 0 or less leaves the name as it is.
        /// </summary>
        public static string StrokeTruncate(string n, int x) {
            if (x <= 0) {
                return n;
            } else if (n.Length <= x) {
                return n;
            } else {
                string unique = "_" + n.Length;
                return Global.Mid(n, 0, x - unique.Length) + unique;
            }
        }
	}
}
