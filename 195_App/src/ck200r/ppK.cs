/*
 * Holds per-operation state for Couchbase access, and e(ROO) must run first: it stores the context
 * J, its property set K and the connection MQ X, then probes the server version once (cached
 * through X) to decide pretty and collections support and to reject TypeDetectionScheme or
 * ExposeTTL settings the server cannot serve. P then opens an iterator dfr and a row buffer dfs
 * and registers both in the state store under the id that g() builds, and g() restores them on
 * later calls. x drains iterator rows into the output page. The static helpers build
 * backtick-quoted paths, UNNEST chains and document attribute names, escape field names with '@',
 * and hold the mapping attribute keys that ppQ reads.
 */
using System;
using System.Collections;
using System.Data.SqlTypes;
using ck200r.o200r;
using ck200r;

namespace ck200r
{
	internal class ppK
	{
	    protected internal ROO J;
	    protected internal RIJ K;
	    protected internal RIs dfr;
	    protected internal pfw dfs;
	    protected internal MQ X;
	    /// <summary>
	    /// Set from the collections flag at the end of e, whether that flag came from the cache or
	    /// from the probe.
	    /// </summary>
	    protected internal bool dft;
	    /// <summary>
	    /// True when the CouchbaseService property compares equal to Analytics under Vb.UN.
	    /// </summary>
	    protected internal bool dfu;
	   
		/// <summary>
		/// Sets J, K and X, which every instance helper below depends on. Only the cached pretty
		/// flag (dgg) decides whether the server is probed; when it is present, the cached
		/// collections flag is used as it stands.
		/// </summary>
		public void e(ROO context)
		{

			J = context;
			K = J.DD();
			X = ppu.i(J, K);
			
			// determine if service is an analytics service
			dfu = Vb.UN(K.ET("CouchbaseService"), "Analytics");
			
			// Get cached server pretty support
			string attrVal = X.JB(dgg);
			string attr2 = X.JB(Z);
			
			// If server pretty support is not cached, determine support
			if (Vb.hA(attrVal))
			{
                RIJ[] infoHeaders = context.GK(new pfh(), K);
                bool supportsPretty;
                bool supportsCollections;
			    if(infoHeaders.Length > 0)
                {
				    string version = infoHeaders[0].ET("implementationVersion");
                    
                    // remove build number
				    string[] versionArray = Vb.op(version, '.');
				    if(versionArray[2].Contains("-"))
				    {
				    	versionArray[2] = versionArray[2].Substring(0, versionArray[2].IndexOf('-'));
				    }
				    
				    // Each version part goes through Vb.UH with 0 as the fallback value.
				    int majVer = Vb.UH(versionArray[0], 0);
				    int minVer = Vb.UH(versionArray[1], 0);
				    int patch = Vb.UH(versionArray[2], 0);
				    
				    // Pretty output needs 4.5 or later (4.4 no, 4.5 yes, 5.0 yes); collections
				    // need major version 7 or later.
				    supportsPretty = majVer > 4 || (majVer == 4 && minVer >= 5);
				    supportsCollections = majVer >= 7;
				    
				    bool isEnterprise = Vb.UM(infoHeaders[0].ET("isEnterprise"), false);
				    bool infer = Vb.UN(K.ET("TypeDetectionScheme"), "infer");
				    // INFER needs both an Enterprise server and version 4.5 or later; either
				    // failing check throws fD.
				    if(infer)
				    {
				    	if(!isEnterprise)
				    	{
				    		throw new fD("Couchbase", "Please use another TypeDetectionScheme, INFER is not available on non-Enterprise versions of Couchbase");
				    	}
				    	
				    	if(majVer < 4 || (majVer == 4 && minVer < 5))
				    	{
				    		throw new fD("Couchbase", "Please use another TypeDetectionScheme, INFER is not available before Couchbase 4.5");
				    	}
				    }
				    
				    bool exposeTTL = Vb.UM(K.ET("ExposeTTL"), false);
				    bool isN1QL = Vb.UN(K.ET("CouchbaseService"), "N1QL");
				    if(exposeTTL)
				    {
				    	if(!isN1QL)
				    	{
				    		throw new fD("Couchbase", "Must use N1QL when TTL support is enabled");
				    	}
				    	
				    	// TTL needs at least 6.5.1: 6.5.0 fails, while 6.5.1, 6.6.0 and 7.0.0
				    	// pass.
				    	bool verSufficient = majVer > 6 || (majVer == 6 && minVer > 5) || (majVer == 6 && minVer == 5 && patch >= 1);
			    		if(!verSufficient)
			    		{
					    	throw new fD("Couchbase", "Server does not fully support TTL. 6.5.1 required, " + version + " found");
			    		}
				    }
				}
                else
                {
                    throw new fD("Couchbase", "Could not retrieve status information from server");
                }
				
				attrVal = Vb.hR(supportsPretty);
				attr2 = Vb.hR(supportsCollections);
				// Any exception while storing the flags is swallowed, and the computed values are
				// still published on K below.
				try
				{
					X.BX(dgg, attrVal);
					X.BX(Z, attr2);
				}
				catch (Exception)
				{
					
				}
			}
			
			// Store pretty support
			K.SE("ServerSupportsPretty", attrVal);
			
			// Both capability flags are written to K on every call, from the cache or from the
			// probe.
			K.SE("ServerSupportsCollections", attr2);
			
			dft = Vb.UM(attr2, false);
		}

	    /// <summary>
	    /// Sets a named value on the context's "connection" object through II.O; the parameters
	    /// come as value first, then name.
	    /// </summary>
	    protected internal void g(string value, string name)
		{
			II connection = (II) J.EQ("connection");
			connection.O(name, value);
		}

	    /// <summary>
	    /// Restores the state saved by P. The iterator id is uQ.r plus ":" plus the Server
	    /// property; it is stored on K as iteratorid and used as the state-store key. dfr keeps its
	    /// current value when nothing is stored under that id, and dfs takes whatever the state
	    /// store holds under "rowbuffer".
	    /// </summary>
	    protected internal void g()
		{
			hay stateStore = (hay) J.EQ("statestore");
			string iteratorId = uQ.r(J, K) + ":" + K.ET("Server");
			K.SE("iteratorid", iteratorId);
			haa tmepItTest = (haa) stateStore.GY(iteratorId);
			if (tmepItTest != null)
			{
				dfr = tmepItTest.Y;
			}
			dfs = (pfw) stateStore.GY("rowbuffer");
		}

	    /// <summary>
	    /// Opens a fresh iterator for the operation and registers it under K's iteratorid, so g()
	    /// must have run earlier to set that id. Timeout defaults to 60 and is shared by the
	    /// iterator and the row buffer; PageSize defaults to 1000.
	    /// </summary>
	    protected internal void P(nf operation)
		{
			dfr = J.GN(operation, K);
			dfr.DJ(1);
			int timeOut = Vb.UH(K.ET("Timeout"), 60);
			dfr.Do(timeOut);
			dfr.DU(2);
			hay stateStore = (hay) J.EQ("statestore");

			// initialize the rowbuffer for this iterator
            int pageSize = Vb.UH(K.ET("PageSize"), 1000);
            dfs = new pfw(pageSize, timeOut);
			stateStore.JS("rowbuffer", dfs);

			// add this iterator to the state store
			haa wrappedIterator = new haa();
			wrappedIterator.Y = dfr;
			stateStore.JS(K.ET("iteratorid"), wrappedIterator);
		}

	    protected internal void x(int page)
		{
			bool isSchemaReturn = false;
			while (dfr.DZ())
			{
				RIJ newDoc = dfr.TC();
				if(!Vb.UM(newDoc.ET("@isschema"), false))
				{
					isSchemaReturn = true;
					break;
				}
				RIJ docInfo = J.DH();
				docInfo.EK(true);
				docInfo.ER(newDoc);
				J.DT();
			}

			if (isSchemaReturn)
			{
				RIO userTarget2 = ((ROt) J).y();
				hab<ArrayList> tmpResults = dfs.O();
				for (int i = 0; i < tmpResults.QX(); i++)
				{
					RIu header2 = new RIu(true, new RKz(dfs.n), new RKn(tmpResults.SN(i)), null);
					ROE userRow2 = new ROE(null, header2);
					userTarget2.ch(userRow2);
				}
				dfs.j();
				EI pageProvider = (EI) J.EQ("PAGEPROVIDER");
				pageProvider.GX(Convert.ToString(page + 1));
			}
		}

	    protected internal void u()
		{
			dfr.TU();
		}

	    /// <summary>
	    /// Uses the same TypeDetectionScheme check that e applies when validating INFER, combined
	    /// with the n1ql service.
	    /// </summary>
	    protected internal bool r()
		{
			return Vb.UN(K.ET("TypeDetectionScheme"), "infer") && Vb.UN(K.ET("CouchbaseService"), "n1ql");
		}

	    /// <summary>
	    /// Throws fD when the context value for propertyName is empty under Vb.hA; for example,
	    /// q("Delete", "Id") reports "Delete requires a Id".
	    /// </summary>
	    protected internal void q(string operationName, string propertyName)
		{
			bool val = Vb.hA(J.EJ(propertyName));

			if (val)
			{
				throw new fD("Couchbase", operationName + " requires a " + propertyName);
			}
		}

	    /// <summary>
	    /// Wraps the name in backticks as it stands, so name becomes `name`.
	    /// </summary>
	    public static string W(string name)
		{
			return "`" + name + "`";
		}

	    /// <summary>
	    /// These three build document attribute names around the given name; for example, "Order"
	    /// yields DocumentOrderId, DocumentOrderExpiration or DocumentOrderParent.
	    /// </summary>
	    public static string f(string name)
		{
			return "Document" + name + "Id";
		}

	    public static string c(string name)
		{
			return "Document" + name + "Expiration";
		}

	    public static string n(string name)
		{
			return "Document" + name + "Parent";
		}

	    /// <summary>
	    /// Produces one marker per path part after the first: '[' when useArrays is set and Vb.hJ
	    /// holds for the part, otherwise '{'. The result is always one shorter than the part count,
	    /// which is the indexing W(path, separator, lastChars) expects.
	    /// </summary>
	    public static string e(string path, string separator, bool useArrays)
		{
			RJI result = new RJI();
			string[] parts = Vb.oH(path, separator);
			bool isFirst = true;
			foreach (string part in parts)
			{
				// The first part is the root and gets no marker.
				if(isFirst)
				{
					isFirst = false;
					continue;
				}
				if(useArrays && Vb.hJ(part))
				{
					result.DA("[");
				}
				else
				{
					result.DA("{");
				}
			}
			string text = result.ToString();
			return text;
		}

		//note that the 'lastChar' param here just says whether to use '{' or '[' at the end of the path, if the final character is '['
		//we duplicate the UNNEST statement and use double arrays.  The third arg can be set to the empty string for this calling behavior
	    public static string W(string path, string separator, string lastChars)
		{
			// The first part is backtick-quoted, and each later part uses the previous marker: '['
			// appends [part] unquoted, anything else appends .`part`. Output stops once the
			// markers run out, so extra parts are dropped. For example, "a.b.c" with "{[" gives
			// `a`.`b`[c], while "a.b.c" with "{" gives `a`.`b`.
			string[] parts = Vb.oH(path, separator);
			RJI result = new RJI();
			if (lastChars.Equals(""))
			{
				lastChars = e(path, separator, true);
			}
			// index starts at -1 so that, for each later part, lastChars[index] is the marker for
			// the step into that part.
			int index = -1;
			foreach (string part in parts)
			{
				if (result.f() == 0)
				{
					result.DA(W(part));
				}
				else
				{
					char lastChar = lastChars[index];
					if (lastChar == '[')
					{
						result.DA("[").DA(part).DA("]");
					}
					else
					{
						result.DA(".").DA(W(part));
					}
				}
				index++;
				if (index >= lastChars.Length)
				{
					break;
				}
			}
			string text = result.ToString();
			return text;
		}

	    /// <summary>
	    /// Starts " UNNEST alias" and walks the markers with a synthetic leading '{'. Each '{'
	    /// appends the next path part as .`part`. Each '[' other than the final marker appends AS
	    /// `unnest$N_` UNNEST `unnest$N_`, with N counting from 0. For example, alias t, path "a.b"
	    /// and markers "[{" give " UNNEST t.`a` AS `unnest$0_` UNNEST `unnest$0_`.`b`". The number
	    /// of '{' markers plus one must not exceed the part count.
	    /// </summary>
	    public static string k(string alias, string path, string separator, string lastChars)
		{
			RJI result = new RJI();

			int unnestCount = 0;

			result.DA(" UNNEST ").DA(alias);

			string[] parts = Vb.oH(path, separator);
			
			int partIndex = 0;

			for (int i = -1, count = lastChars.Length; i < count; i++)
			{
				char lastChar;
				if(i == -1)
				{
					lastChar = '{';
				}
				else
				{
					lastChar = lastChars[i];
				}

				if (lastChar == '[' && i < lastChars.Length-1)
				{
					alias = "`unnest$" + unnestCount + "_`";
					unnestCount++;
					result.DA(" AS ").DA(alias);
					result.DA(" UNNEST ").DA(alias);
				}
				else if (lastChar == '{')
				{
					result.DA(".`").DA(parts[partIndex]).DA("`");
					partIndex++;
				}
			}
			string text = result.ToString();
			return text;
		}

	    /// <summary>
	    /// A column counts as a key when uu() holds, its C attribute is "true", or its path
	    /// attribute is the META id expression.
	    /// </summary>
	    public static bool y(hJa column)
		{
			return column.uu() || Vb.UN(column.QH(C), "true") || Vb.UN(column.QH(dgd), "META(`TABLE_OR_ALIAS`).id");
		}

	    public static bool V(hJa column)
		{
			return Vb.UN(column.QH(dfy), "true");
		}

	    public static bool L(hJa column)
		{
			return Vb.UN(column.QH(O), "true");
		}

	    /// <summary>
	    /// Uses the Field attribute (S), and falls back to the Path attribute (dgd) when Field is
	    /// empty.
	    /// </summary>
	    public static string z(hJa column)
		{
			string docPath = column.QH(S);
			if (Vb.hA(docPath))
			{
				docPath = column.QH(dgd);
			}

			return docPath;
		}

	    /// <summary>
	    /// With no column, returns table.QN(). Otherwise it returns the table's own column matching
	    /// column.t(), or the given column when Aw finds none.
	    /// </summary>
	    public static hOX W(hDO table, hOX column)
		{
			hOX result;
			if (column == null)
			{
				result = table.QN();
			}
			else
			{
				hOX found = table.Aw(column.t());
				if (found == null)
				{
					result = column;
				}
				else
				{
					result = found;
				}
			}
			return result;
		}

		//returns an array containing the name of field, and the name of the attr in the datastore
	    public static string[] De(string name)
		{
			// Splits at the first unescaped '.', where '@' makes the next character literal.
			// "a@.b.c" yields field "a.b" and the rest after the dot via RJX.t ("c"); without a
			// dot, only the field is returned. A trailing lone '@' is dropped, and DP reverses
			// this escaping.
			RJI field = new RJI();
			int dotIndex = -1;
			bool escaped = false;
			for (int i = 0; i < name.Length; i++)
			{
				char ch = name[i];
				if (escaped == true)
				{
					field.DA(ch);
					escaped = false;
				}
				else if (ch == '@')
				{
					escaped = true;
				}
				else if (ch == '.')
				{
					dotIndex = i;
					break;
				}
				else
				{
					field.DA(ch);
				}
			}

			string[] result;
			if (dotIndex == -1)
			{
				result = new string[] {field.ToString()};
			}
			else
			{
				result = new string[] {field.ToString(), RJX.t(name, dotIndex + 1)};
			}

			return result;
		}

	    /// <summary>
	    /// Escapes '@' as '@@' and '.' as '@.' in the field name only, then appends parts[1] after
	    /// a plain dot without escaping it.
	    /// </summary>
	    public static string DP(string[] parts)
		{
			RJI result = new RJI();
			string fieldName = parts[0];
			for (int i = 0; i < fieldName.Length; i++)
			{
				char ch = fieldName[i];
				if (ch == '@')
				{
					result.DA("@@");
				}
				else if (ch == '.')
				{
					result.DA("@.");
				}
				else
				{
					result.DA(ch);
				}
			}

			if (parts.Length > 1)
			{
				result.DA(".").DA(parts[1]);
			}

			string text = result.ToString();
			return text;
		}

		//this table path contains the database specifier within, in the format Dataverse.Scope or just Dataverse, Dataverse being bucketname

	    public static string[] Dx(string dataverse)
		{
			// An empty property returns null. Otherwise hIt.s must yield three slots with the
			// first null, giving [Dataverse] or [Dataverse, Scope]. fD errors pass through
			// unchanged, and any other exception is wrapped in an fD.
			hOt parser;
			string[] parts;
			if (Vb.hA(dataverse))
			{
				parts = null;
			}
			else
			{
				parser = new hOt(dataverse);
				try
				{
					parts = hIt.s(parser);
					if (parts.Length != 3 || parts[0] != null)
					{
						throw new fD("Couchbase", "Dataverse property must be set to `Dataverse`.`Scope` or `Dataverse`");
					}
					if(parts[1] == null)
					{
						parts = new string[] {parts[2]};
					}
					else
					{
						parts = new string[] {parts[1], parts[2]};
					}
				}
				catch (fD)
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new fD("Couchbase", Vb.FG(ex), ex);
				}
			}
			return parts;
		}

        /// <summary>
        /// Mapping attribute keys read from schema objects by ppQ and the column helpers above; l
        /// and dgc hold the same key, as do m and E.
        /// </summary>
        public static readonly string dfv = "other:Bucket";
        public static readonly string l = "other:FlavorExpr";
        public static readonly string D = "other:FlavorValue";
        public static readonly string j = "other:IsExternal";
        public static readonly string S = "other:Field";
        public static readonly string dfw = "other:PathSpec";
        public static readonly string h = "@ischildtable";
        public static readonly string dfx = "other:ChildPath";
        public static readonly string T = "other:IsArray";
        public static readonly string dfy = "other:IsTTL";
        public static readonly string O = "other:IsParentRef";
        public static readonly string dfz = "other:IsSpecialName";
        
        public static readonly string dga = "other:Scope";
        public static readonly string dgb = "other:Collection";
        
        public static readonly string b = "other:Bucketname";

        public static readonly string dgc = "other:FlavorExpr";
        public static readonly string dgd = "other:Path";

        public static readonly string a = "other:Dataverse";
        public static readonly string C = "other:IsKey";
        public static readonly string I = "StrictCompareString";
        public static readonly string dge = "StrictCompareNumber";
        public static readonly string dgf = "StrictCompareBoolean";
        public static readonly string m = "StrictCompareDate";
        public static readonly string E = "StrictCompareDate";
        /// <summary>
        /// Connection attribute keys that cache the server capability flags computed in e.
        /// </summary>
        public static readonly string dgg = "_serverSupportsPretty";
        public static readonly string Z = "_serverSupportsCollections";
	}
}
