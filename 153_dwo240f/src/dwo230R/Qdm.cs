/*
 * Parses one or more XML sources into rows and pushes them to the context. Exec reads the options
 * and sets up either a Tm table parser for XMLTABLE or a Qdx stream parser. It then runs M for
 * each uri, taken either from b or from the uri inputs. jt finishes and pushes each row, adding
 * reflected values, response headers, cookies and the source uri, and counts rows in resultIndex.
 * Failures for each uri can be collected in results and resultsData, which W and g return. With
 * pageidcolumns on, the Qdx state is carried between calls through the statestore.
 */
using System;
using MelmeTro;
using System.Linq;

namespace dwo230R
{
	internal class Qdm : Qdd, RSBOperation, Qv
	{
        /// <summary>
        /// Holds the context of the current Exec, so that jt and GetURIs read and push on it.
        /// </summary>
        internal RSBContext ctx;
        /// <summary>
        /// Holds names from the currencyname inputs. jt rewrites each of these output values with
        /// KK.Rv when KK.aG does not hold for the value.
        /// </summary>
        internal BmU<string> mirrorr;
        /// <summary>
        /// Only a null list is refilled from the inputs. A list given through b, or one loaded on
        /// an earlier call, is reused.
        /// </summary>
        internal BmU<string> uris;
        internal bool pushRowsNext = false;
		internal bool pusherrors = false;
		/// <summary>
		/// Used as a pair of parallel lists: a uri in results and its message at the same index in
		/// resultsData. Both are cleared at the start of each full parse.
		/// </summary>
		internal BmU<string> results = new BmU<string>();
        internal BmU<string> resultsData = new BmU<string>();
		internal int limit = 0;
		internal bool hasAdditionalInfo = false;
		internal string currentUri = null;
		/// <summary>
		/// These hold parallel name and value pairs that are copied into every row.
		/// </summary>
		internal string [] reflectedname = null;
		internal string [] reflectedvalue = null;
		internal int [] HeaderPartIndexes = null;
		internal string [] HeadersToPush = null;
		internal string [] CookiesToPush = null;
        /// <summary>
        /// Counts rows pushed by jt. Exec never resets it, so the first-row checks in jt fire only
        /// once for this object.
        /// </summary>
        internal int resultIndex = 0;
		
		public string Info()
		{
			string info = "";
			return info;
		}

		public void Exec(RSBContext context)
		{
			// store a reference to the invoking context for pushing rows
            ctx = context;
			if (uris == null)
			{
				uris = GetURIs();
			}
			// When parsedata is turned off, all option handling is skipped and only the first uri
			// is parsed, with M.
			if (KK.Rk(context.GetInput("parsedata"), true) == false)
			{
				M(context, uris.iu(0));
				return;
			}

			bool indexes = KK.Rk(context.GetInput("pageidcolumns"), false);
			pusherrors = KK.Rk(context.GetInput("pusherrorsinresultset"), false);
			hasAdditionalInfo = KK.Rk(context.GetInput("includeresourcecolumns"), false);
			QdU pastPersist = null;
			BQx statestore = null;
			if(indexes) 
			{
				// The statestore object must be present whenever pageidcolumns is on, because it
				// is cast and used without a null check.
				statestore = (BQx) context.GetObject("statestore");
				pastPersist = (QdU) statestore.Vs("xmlsavedindexes");
			}
			// collect input expressions to push into the row-set from the response header
			int expressions = context.GetInputCount("pushresponseheader");
			if (expressions > 0)
			{
				HeadersToPush = new string [expressions];
				for (int i = 0; i < expressions; i++)
				{
					// Header names are lower-cased here so that they match the lower-case output
					// names used in jt. Cookie names are kept as given.
					string headName = context.GetInput("pushresponseheader", i).ToLower();
					HeadersToPush[i] = headName;
				}
			}
			int headers = context.GetInputCount("pushresponsecookie");
			if (headers > 0)
			{
				CookiesToPush = new string [headers];
				for (int i = 0; i < headers; i++)
				{
					string cookieName = context.GetInput("pushresponsecookie", i);
					CookiesToPush[i] = cookieName;
				}
			}
			pushRowsNext = KK.Rk(context.GetInput("pushrowsnext"), false);
			limit = KK.Rs(context.GetInput("Limit"),0);
			int PageSize = KK.Rs(context.GetInput("PageSize"), 1000);
			// Limit caps the page size. For example, a Limit of 50 with the default PageSize of
			// 1000 gives 50, while a Limit of 0 leaves 1000.
			if (limit > 0 && limit < PageSize)
			{
				PageSize = limit;
			}
			string parenttablepath = context.GetInput("parenttablepath");
			int TableMode = TK.t;
			if (KK.Rx(context.GetInput("collectionmode"), "DELIMITED").ToUpper().Equals("PUSHEACHENTRY"))
			{
				TableMode = TK.q;
			}
			// base.I is true only when the upper-cased decoding input equals NONE by jNR.J.
			base.O = KK.Rx(context.GetInput("decoding"), "NONE").ToUpper();
			if (jNR.J(base.O, "NONE"))
			{
				base.I = true;
			}
			else
			{
				base.I = false;
			}
			// expressions is reused as the loop index from here on, because its header count is no
			// longer needed.
			for (expressions = 0; expressions < context.GetInputItem().GetAttrCount("currencyname"); expressions++)
			{
				if (mirrorr == null)
				{
					mirrorr = new BmU<string>();
				}
				mirrorr.Add(context.GetInput("currencyname", expressions));
			}
			jNy allxPathToNameMaps = new jNy();
			// Both map lists must have equal input counts; otherwise paths and names could not be
			// paired by index.
			if (context.GetInputCount("elementmappath") != context.GetInputCount("elementmapname"))
			{
				throw new RSBException("XMLGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
			}
			for (expressions = 0; expressions < context.GetInputItem().GetAttrCount("elementmappath"); expressions++)
			{
				allxPathToNameMaps.W(context.GetInput("elementmappath", expressions), context.GetInput("elementmapname", expressions));
			}
			jNy aggregatesByxPath = new jNy();
			if (context.GetInputCount("aggregatepath") != context.GetInputCount("aggregatename"))
			{
				throw new RSBException("XMLGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
			}
			for (expressions = 0; expressions < context.GetInputItem().GetAttrCount("aggregatepath"); expressions++)
			{
				aggregatesByxPath.W(context.GetInput("aggregatepath", expressions), context.GetInput("aggregatename", expressions));
			}
			// The result-code, success-code and error-message paths are added as element mappings
			// under fixed names. This puts their values in the row, where jt checks them.
			if (!KK.aG(context.GetInput("resultcodexpath")))
			{
				allxPathToNameMaps.W(context.GetInput("resultcodexpath"), "resultcodexpath");
			}
			if (!KK.aG(context.GetInput("resultsuccesscode")))
			{
				allxPathToNameMaps.W(context.GetInput("resultsuccesscode"), "resultsuccesscode");
			}
			if (!KK.aG(context.GetInput("errormsgxpath")))
			{
				allxPathToNameMaps.W(context.GetInput("errormsgxpath"), "errormsgxpath");
			}
			if (context.GetInputCount("reflectedelementname") > 0) 
			{
				if (context.GetInputCount("reflectedelementname") != context.GetInputCount("reflectedelementvalue"))
				{
					throw new RSBException("JSONGetOps", "You must specify an reflectedelementvalue for each reflectedelementname, and vice versa.");
				}
				int count = context.GetInputItem().GetAttrCount("reflectedelementname");
				reflectedname = new string[count];
				reflectedvalue = new string[count];
				for (expressions = 0; expressions < count; expressions++)
				{
					reflectedname[expressions] = context.GetInput("reflectedelementname", expressions);
					reflectedvalue[expressions] = context.GetInput("reflectedelementvalue", expressions);
				}
			}
			string XMLFormat = KK.Rx(context.GetInput("XMLFormat"), "XML").ToUpper();
			if (!(XMLFormat.Equals("XML") || XMLFormat.Equals("XMLTABLE")))
			{
				throw new RSBException("xmlStreamTableColumnsParser", "Invalid xmlFormat specified: " + XMLFormat);
			}

			// XMLTABLE configures the Tm table parser and leaves U unset, so the U calls and the
			// state saving below are skipped.
			if (XMLFormat.Equals("XMLTABLE"))
			{
				dtt = new Tm(context);
				dtt.I(this);
				dtt.H(allxPathToNameMaps);
				dtt.J(context.GetInput("rowspath"));
				dtt.R(context.GetInput("columnnamepath"));
				dtt.T(context.GetInput("columnvaluepath"));
				dtt.BB(TableMode);
				dtt.Bm(false);
				dtt.D(KK.Rx(context.GetInput("qualifycolumns"), "none"));
				dtt.z(KK.Rs(context.GetInput("dropprefixcount"), 0));
				dtt.By(KK.Rs(context.GetInput("flattenrowlimit"),0));

				jNy nsMappings = new jNy();
				if (context.GetInputCount("rowcolumnmapname") != context.GetInputCount("rowcolumnmapalias"))
				{
					throw new RSBException("XMLGetOps", "You must specify an rowcolumnmapname for each rowcolumnmapalias, and vice versa.");
				}
				for (expressions = 0; expressions < context.GetInputItem().GetAttrCount("rowcolumnmapname"); expressions++)
				{
					nsMappings.W(context.GetInput("rowcolumnmapname", expressions), context.GetInput("rowcolumnmapalias", expressions));
				}
				dtt.g(nsMappings);
				
				dtt.T();
			}
			else
			{
				U = new Qdx(context);
				U.g(this);
				U.N(KK.Rk(context.GetInput("getallrepeatelementtags"), false));
				U.R(KK.Rk(context.GetInput("pushattributes"), false));
				U.L(KK.Rx(context.GetInput("acceptcontenttype"), ""));
				U.yP(KK.Rk(context.GetInput("identifyaggregates"), false));
				U.C(TableMode);
				// Only the first character of pathdelimiter is used.
				U.H(KK.Rx(context.GetInput("pathdelimiter"), ".")[0]);
				U.b(KK.Rx(context.GetInput("valuedelimiter"), ","));
				U.A(KK.Rx(context.GetInput("qualifycolumns"), "none"));
				U.M(KK.Rs(context.GetInput("dropprefixcount"), 0));
				U.U(KK.Rs(context.GetInput("flattenrowlimit"), 0));
				U.p(KK.Rk(context.GetInput("pushoutervaluerow"), false));
				((Qdx) U).o(KK.Rx(context.GetInput("datamodel"), ""));
				((Ta) (Qdx) U).b(false);
				((Qdx) U).b(KK.Rk(context.GetInput("pushkeycolumn"), true));
				((Qdx) U).S(KK.Rx(context.GetInput("keycolumnname"), ""));
				((Qdx) U).A(KK.Rx(context.GetInput("keycolumntabledelimiter"), ":"));

				((Qdx) U).F(parenttablepath);
				// Restores the Qdx state saved by an earlier run under xmlsavedindexes.
				if (pastPersist != null)
				{
					((Qdx) U).M(pastPersist.y);
				}
				BmU<string> aggrToXpath = new BmU<string>();				
				for (expressions = 0; expressions < context.GetInputItem().GetAttrCount("repeatelement"); expressions++)
				{
					aggrToXpath.Add(context.GetInput("repeatelement", expressions));
				}
				
				this.U.ym(allxPathToNameMaps);
				this.U.yB(aggregatesByxPath);
				this.U.yw(aggrToXpath);
			}
			this.results.Clear();
			this.resultsData.Clear();
			int fCount = uris.hK();
			if (fCount > 1)
			{
				e = false;
			}
			try
			{
				for (int i = 0; i < fCount; i++)
				{
                    // This snapshot of resultIndex lets the code below tell whether M pushed any
                    // row for this uri.
                    int resultCount = resultIndex;
					try
					{						
						if (this.U != null)
						{
							this.U.o();
						}
						currentUri = uris.iu(i);
						// +++ Parse the Contents
						M(context, currentUri);
						// With pusherrors on, a leftover dtu error, or a uri that produced no
						// rows, is recorded against that uri. Parsing then continues with the next
						// uri.
						if (this.pusherrors == true)
						{
							if (dtu != null)
							{
								results.Add(currentUri);
								resultsData.Add(dtu.GetMessage());
								dtu = null;
							}
							else if (resultCount == resultIndex)
							{
								results.Add(currentUri);
								resultsData.Add("No results found in the file.  May be invalid XML or an incorrect XML document structure for the table.");
							}
						}
					} 
					catch (RSBException _ex)
					{
						// An RSBException is either recorded and cleared, letting the loop
						// continue, or rethrown, which stops the remaining uris.
						if (this.pusherrors == true)
						{
							// if the option is set to push errors, we will simply add the exceptions to the results
							results.Add(uris.iu(i));
							resultsData.Add(_ex.GetMessage());
							dtu = null;
						} else
						{
							throw;
						}
					}
				}
			} 
			finally
			{
                // F() runs once after all uris, even when an exception stops the loop.
                this.F();
			}
            // The Qdx state from o() is saved only when a statestore was read and a Qdx parser
            // exists.
            if (statestore != null && this.U != null)
            {
                pastPersist = new QdU();
                pastPersist.y = ((Qdx) U).o();
                statestore.Oc("xmlsavedindexes", pastPersist);
            }
            // An error still held in dtu is thrown only after the state has been saved.
            if (dtu != null)
            {
                throw dtu;
            }
        }

		/// <summary>
		/// Completes and pushes one output row. On the very first row, a resultcodexpath value that
		/// differs from the resultsuccesscode input, ignoring case, throws with the errormsgxpath
		/// text. An errormsgxpath value with no result code also throws.
		/// </summary>
		public void jt(RSBContext context)
		{
			this.resultIndex++;
            if(this.resultIndex == 1)
            {
                RSBItem queryStats = ctx.GetOutputItem();
                if(queryStats.GetKeyIndex().ContainsKey("resultcodexpath"))
                {
                    if(!queryStats.GetAttr("resultcodexpath", 0).ToLower().Equals(context.GetInput("resultsuccesscode").ToLower()))
                    {
                        throw new RSBException("JSONGetOps", queryStats.GetAttr("errormsgxpath", 0));
                    }
                }
                else if (queryStats.GetKeyIndex().ContainsKey("errormsgxpath"))
                {
                    throw new RSBException("JSONGetOps", queryStats.GetAttr("errormsgxpath", 0));
                }
            }
            
            // rows@next gets the updated row count. For example, the third row pushed appends
            // KK.aM(3).
            if (pushRowsNext)
                ctx.GetOutputItem().AppendAttr("rows@next", KK.aM(resultIndex));
            
			// Each requested header is looked up by its lower-cased name in dts.T() and written as
			// "header:" plus that name.
			if (HeadersToPush != null && dts != null)
			{
				Nmy<string,string> headers = dts.T();
				for (int iHeader = 0; iHeader < HeadersToPush.Length; iHeader++)
				{
					string keyName = HeadersToPush[iHeader];
					ctx.GetOutputItem().SetAttr("header:" + keyName, headers.b(keyName));
				}
			}
			
			if (CookiesToPush != null && dts != null)
			{
				Nmy<string,string> cookies = dts.g();
				for (int iCookie = 0; iCookie < CookiesToPush.Length; iCookie++)
				{
					string cookieName = CookiesToPush[iCookie];
					ctx.GetOutputItem().SetAttr("cookie:" + cookieName, cookies.b(cookieName));
				}
			}

			if (this.hasAdditionalInfo)
			{	
				// The output name is Qde.o lower-cased, and it holds the uri currently being
				// parsed.
				ctx.GetOutputItem().SetAttr(Qde.o.ToLower(), currentUri);
			}
			if (reflectedvalue != null)
			{
				// On the first row, the reflected names are set and their attribute indexes
				// cached. Later rows write the values by index, and the name array is dropped.
				if (resultIndex == 1)
				{
					HeaderPartIndexes = new int[reflectedvalue.Length];
					for (int i = 0; i < reflectedname.Length; i++)
					{
						ctx.GetOutputItem().SetAttr(reflectedname[i], reflectedvalue[i]);
						HeaderPartIndexes[i] = ctx.GetOutputItem().GetAttrIndex(NOj.U(reflectedname[i]));
					}
				} else
				{
					reflectedname = null;
					for (int i = 0; i < reflectedvalue.Length; i++)
					{
						ctx.GetOutputItem().SetAttr(HeaderPartIndexes[i], reflectedvalue[i]);
					}
				}
			}
			// Applies KK.Rv to each currency column the row already has.
			if (mirrorr != null)
			{
				using (jNh<string> currentMirrorrs = mirrorr.M())
				{
					while (currentMirrorrs.MoveNext())
					{
						string propName = currentMirrorrs.Current;
						string val = ctx.GetOutputItem().GetAttr(propName);
						if (!KK.aG(val))
						{
							val = KK.Rv(val);
							ctx.GetOutputItem().SetAttr(propName, val);
						}
					}
				}
			}
			// The row is pushed only after every added attribute, so each value lands in the same
			// item.
			ctx.PushItem();
		}

		/// <summary>
		/// Returns the live results list, not a copy, so its contents change on the next Exec.
		/// </summary>
		public BmU<string> W()
		{
			BmU<string> info = results;
			return info;
		}
		
        /// <summary>
        /// Returns the live resultsData list, whose entries line up by index with the uris from W.
        /// </summary>
        public BmU<string> g()
        {
            BmU<string> info = resultsData;
            return info;
        }

		/// <summary>
		/// This must be called before Exec to replace the uri inputs, because Exec loads uris only
		/// when the list is null.
		/// </summary>
		public void b(BmU<string> u)
		{
			uris = u;
		}

		/// <summary>
		/// Relies on ctx, which Exec sets before calling this.
		/// </summary>
		private BmU<string> GetURIs()
		{
			BmU<string> uris = new BmU<string>();
			int fCount = ctx.GetInputCount("uri");
			for (int i = 0; i < fCount; i++)
			{
                uris.Add(ctx.GetInput("uri", i));
			}
			return uris;
		}
	}

	#region "Reader State"
	/// <summary>
	/// Holds the value saved in the statestore under xmlsavedindexes. y holds the Qdx state read
	/// with o() after parsing, and Exec passes it back to M on the next run with pageidcolumns.
	/// </summary>
	internal sealed class QdU : WI
	{
		public QO y;
		
		public void rx() {
		}

	}
	#endregion
}
