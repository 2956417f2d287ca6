/*
 * Reads JSON sources for a row set. ParseJsonContext takes its options from the ActionContext,
 * builds either a JsonRowParser (JSONROWS) or a RelationalJsonHandler (JSON or LDJSON), processes
 * each uri in turn and then calls Complete. Rows come back through OnPageBegin and OnPageNext,
 * which both run HandleRow to check result codes on the first row and to add header, cookie,
 * resource, reflected and currency columns. Failures for each uri are either collected for Finish
 * and GetFailureMessages or thrown, and with pageidcolumns the parser indexes are loaded from and
 * saved to the state store.
 */
using System;

namespace ProviderMetadata
{
	internal class RowSink : ReadOperationBase, ActionBase, IParseListener, IColumnMetadataSource
		{
		internal ActionContext Context;
		/// <summary>
		/// Created only when at least one currencyname is configured, and null otherwise, so
		/// HandleRow skips the currency step.
		/// </summary>
		internal ParamList<String> CurrencyNames;
		internal ILogger Logger;
		
		public String GetEmptyValue()
			{
			return "";
			}
		
		public void ParseJsonContext(ActionContext _rowSet)
			{
			Context = _rowSet;
			Logger = ((ConnectionSettings) Context.uF("connection")).jq();
			
			bool filebase;
			
			// When StringUtil.fG of parsedata, defaulting to true, is false, only the first uri is
			// passed to ProcessSource and none of the setup below runs.
			if (!StringUtil.fG(_rowSet.uO("parsedata"), true))
				{
				ProcessSource(_rowSet, _rowSet.HE("uri", 0));
				}
			else
				{
				filebase = StringUtil.fG(_rowSet.uO("pageidcolumns"), false);
				PushErrorsInResultSet = StringUtil.fG(_rowSet.uO("pusherrorsinresultset"), false);
				IncludeResourceColumns = StringUtil.fG(_rowSet.uO("includeresourcecolumns"), false);
				SavedIndexState state = null;
				IStateStore store = null;
				int count;
				int index;
				
				// With pageidcolumns, saved indexes are read from the state store here and written
				// back to the same key at the end.
				if (filebase)
					{
					store = (IStateStore) (_rowSet.uF("statestore"));
					state = (SavedIndexState) (object) (store.Fv("jsonsavedindexes"));
					}
				
				// Header names are lower-cased and cookie names kept as given; HandleRow looks
				// each one up in ResponseHandler.
				count = _rowSet.uH("pushresponseheader");
				
				if (count > 0)
					{
					PushResponseHeaders = new String[count];
					
					for (index = 0; index < count; index++)
						{
						String pemName = _rowSet.HE("pushresponseheader", index).ToLower();
						PushResponseHeaders[index] = pemName;
						}
					}
				
				count = _rowSet.uH("pushresponsecookie");
				
				if (count > 0)
					{
					PushResponseCookies = new String[count];
					
					for (index = 0; index < count; index++)
						{
						String pemName = _rowSet.HE("pushresponsecookie", index);
						PushResponseCookies[index] = pemName;
						}
					}
				
				PushRowsNext = StringUtil.fG(_rowSet.uO("pushrowsnext"), false);
				String tableName = _rowSet.uO("parenttablepath");
				int mode = JsonWriterBase.dmr;
				
				// collectionmode PUSHEACHENTRY, compared case-insensitively with DELIMITED as the
				// default, selects JsonWriterBase.G; any other value keeps dmr.
				if (StringUtil.fd(_rowSet.uO("collectionmode"), "DELIMITED").ToUpper().Equals("PUSHEACHENTRY"))
					{
					mode = JsonWriterBase.G;
					}
				
				NameValueMap generatedNames = new NameValueMap();
				
				// Paths and names are paired by position and must come in equal counts, so two
				// paths with one name throw ConnectorException.
				if (_rowSet.uH("elementmappath") == _rowSet.uH("elementmapname"))
					{
					for (index = 0; index < _rowSet.gs().ug("elementmappath"); index++)
						{
						generatedNames.G(_rowSet.HE("elementmappath", index), _rowSet.HE("elementmapname", index));
						}
					}
				else
					{
					throw new ConnectorException("JSONGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
					}
				
				// Report result code and error messages, if present.
				if (!StringUtil.Jf(_rowSet.uO("resultcodexpath")))
					{
					// Each configured path is mapped to a fixed name, which HandleRow looks for in
					// the first row's gF() map.
					generatedNames.G(_rowSet.uO("resultcodexpath"), "resultcodexpath");
					}
				
				if (!StringUtil.Jf(_rowSet.uO("resultsuccesscode")))
					{
					generatedNames.G(_rowSet.uO("resultsuccesscode"), "resultsuccesscode");
					}
				
				if (!StringUtil.Jf(_rowSet.uO("errormsgxpath")))
					{
					generatedNames.G(_rowSet.uO("errormsgxpath"), "errormsgxpath");
					}
				
				if (_rowSet.uH("reflectedelementname") > 0)
					{
					// Names and values are paired by position and must have equal counts.
					if (_rowSet.uH("reflectedelementname") != _rowSet.uH("reflectedelementvalue"))
						{
						throw new ConnectorException("JSONGetOps", "You must specify an reflectedelementvalue for each reflectedelementname, and vice versa.");
						}
					
					count = _rowSet.gs().ug("reflectedelementname");
					
					this.ReflectedElementNames = new String[count];
					this.ReflectedElementValues = new String[count];
					
					for (index = 0; index < count; index++)
						{
						this.ReflectedElementNames[index] = _rowSet.HE("reflectedelementname", index);
						this.ReflectedElementValues[index] = _rowSet.HE("reflectedelementvalue", index);
						}
					}
				
				for (index = 0; index < _rowSet.gs().ug("currencyname"); index++)
					{
					if (this.CurrencyNames == null)
						{
						this.CurrencyNames = new ParamList<String>();
						}
					this.CurrencyNames.Add(_rowSet.HE("currencyname", index));
					}
				
				// JSONFormat is matched case-insensitively with JSON as the default: JSON gives 0,
				// JSONROWS 1 and LDJSON 2, and any other value throws.
				int jsonFormat = 0;
				String formatName = StringUtil.fd(_rowSet.uO("JSONFormat"), "JSON").ToUpper();
				
				if (formatName.Equals("JSON"))
					{
					jsonFormat = 0;
					}
				else
					{
					if (formatName.Equals("JSONROWS"))
						{
						jsonFormat = 1;
						}
					else
						{
						if (formatName.Equals("LDJSON"))
							{
							jsonFormat = 2;
							}
						else
							{
							throw new ConnectorException("JSONStreamTableColumnsParser", "Invalid JSONFormat specified: " + formatName);
							}
						}
					}
				
				if (jsonFormat == 1)
					{
					// The JSONROWS branch sets up only Fallback, including the rowcolumnmap
					// name/alias pairs, and does not assign Receiver.
					Fallback = new JsonRowParser(_rowSet);
					Fallback.o(this);
					Fallback.U(generatedNames);
					Fallback.T(_rowSet.uO("columnspath"));
					Fallback.i(_rowSet.uO("columnnamepath"));
					Fallback.e(_rowSet.uO("rowvaluepath"));
					Fallback.C(_rowSet.uO("rowspath"));
					Fallback.MA(false);
					Fallback.z(StringUtil.fd(_rowSet.uO("qualifycolumns"), "none"));
					Fallback.Mp(StringUtil.fc(_rowSet.uO("dropprefixcount"), 0));
					Fallback.MM(StringUtil.fc(_rowSet.uO("flattenrowlimit"), 0));
					
					NameValueMap namesByValue = new NameValueMap();
					
					if (_rowSet.uH("rowcolumnmapname") == _rowSet.uH("rowcolumnmapalias"))
						{
						for (index = 0; index < _rowSet.gs().ug("rowcolumnmapname"); index++)
							{
							namesByValue.G(_rowSet.HE("rowcolumnmapname", index), _rowSet.HE("rowcolumnmapalias", index));
							}
						}
					else
						{
						throw new ConnectorException("JSONGetOps", "You must specify an rowcolumnmapname for each rowcolumnmapalias, and vice versa.");
						}
					
					Fallback.V(namesByValue);
					Fallback.P();
					}
				else
					{
					// The handler receives this object as its listener, and each option falls back
					// to the default shown; only the first character of pathdelimiter is used, "."
					// by default.
					Receiver = new RelationalJsonHandler(_rowSet);
					Receiver.n((IParseListener) this);
					Receiver.B(StringUtil.fG(_rowSet.uO("getallrepeatelementtags"), false));
					Receiver.R(mode);
					Receiver.P(StringUtil.fd(_rowSet.uO("pathdelimiter"), ".")[0]);
					Receiver.Q(StringUtil.fd(_rowSet.uO("acceptcontenttype"), ""));
					Receiver.S(StringUtil.fd(_rowSet.uO("valuedelimiter"), ","));
					Receiver.K(StringUtil.fd(_rowSet.uO("qualifycolumns"), "none"));
					Receiver.C(StringUtil.fc(_rowSet.uO("dropprefixcount"), 0));
					Receiver.o(StringUtil.fc(_rowSet.uO("flattenrowlimit"), 0));
					Receiver.An(StringUtil.fG(_rowSet.uO("pushoutervaluerow"), false));
					Receiver.Au(StringUtil.fG(_rowSet.uO("pushrowsfornullrepeat"), true));
					
					((RelationalJsonHandler) Receiver).w(StringUtil.fd(_rowSet.uO("datamodel"), ""));
					((RelationalJsonHandler) Receiver).i(false);
					((RelationalJsonHandler) Receiver).w(false);
					((RelationalJsonHandler) Receiver).M(StringUtil.fG(_rowSet.uO("pushkeycolumn"), true));
					((RelationalJsonHandler) Receiver).h(StringUtil.fd(_rowSet.uO("keycolumnname"), ""));
					((RelationalJsonHandler) Receiver).V(StringUtil.fd(_rowSet.uO("keycolumntabledelimiter"), ":"));
					((RelationalJsonHandler) Receiver).S(StringUtil.fd(_rowSet.uO("parenttablename"), ""));
					((RelationalJsonHandler) Receiver).n(tableName);
					
					if (jsonFormat == 2)
						{
						this.Receiver.AA("LDJSON");
						}
					
					// Indexes saved by an earlier run are restored into the handler before any
					// parsing.
					if (state != null)
						{
						((RelationalJsonHandler) Receiver).l(state.Indexes);
						}
					
					if (!StringUtil.Jf(_rowSet.uO("dataformat")))
						{
						((RelationalJsonHandler) Receiver).R(true);
						}
					
					NameValueMap kvgen = new NameValueMap();
					
					if (_rowSet.uH("repeatnameelementmappath") == _rowSet.uH("repeatnameelementmapname"))
						{
						for (index = 0; index < _rowSet.gs().ug("repeatnameelementmappath"); index++)
							{
							kvgen.G(_rowSet.HE("repeatnameelementmappath", index), _rowSet.HE("repeatnameelementmapname", index));
							}
						}
					else
						{
						throw new ConnectorException("JSONGetOps", "You must specify an repeatnameelementmappath for each repeatnameelementmapname, and vice versa.");
						}
					
					// Repeat elements are the configured list plus parenttablepath when one is
					// set; when Ym() of this list is 0, RelationalJsonHandler.HZ switches on
					// automatic discovery.
					ParamList<String> repeatElements = new ParamList<String>();
					
					for (index = 0; index < _rowSet.gs().ug("repeatelement"); index++)
						{
						repeatElements.Add(_rowSet.HE("repeatelement", index));
						}
					
					// apply the table path if provided.
					if (!StringUtil.Jf(tableName))
						{
						repeatElements.Add(tableName);
						}
					this.Receiver.Op(generatedNames);
					this.Receiver.AV(kvgen);
					this.Receiver.HZ(repeatElements);
					}
				
				// Both failure lists are cleared so that each call reports only its own uris.
				FailedUris.Clear();
				FailureMessages.Clear();
				
				int uriCount = _rowSet.uH("uri");
				// More than one uri turns RunSynchronously off.
				if (uriCount > 1)
					{
					RunSynchronously = false;
					}
				
				// parse any json strings/files provided and forward events
				try
					{
					for (index = 0; index < uriCount; index++)
						{
						try
							{
							// When a Receiver exists, Receiver.J() runs before each uri.
							if (this.Receiver != null)
								{
								// reset to read a new file
								Receiver.J();
								}
							
							CurrentUri = _rowSet.HE("uri", index);
							
							if (this.Logger != null)
								{
								// write to the connection log
								this.Logger.Ws(2, "[JSON] ", "Reading JSON file at " + CurrentUri);
								}
							
							ProcessSource(_rowSet, CurrentUri);
							
							// With pusherrorsinresultset, an Error left by ProcessSource is
							// recorded against the uri and cleared, so the remaining uris still
							// run.
							if (PushErrorsInResultSet && Error != null)
								{
								FailedUris.Add(CurrentUri);
								FailureMessages.Add(Error.X());
								Error = null;
								}
							}
						catch (ConnectorException mse)
							{
							// Without that option, the exception ends the loop and propagates
							// after Complete runs in the finally block.
							if (PushErrorsInResultSet)
								{
								FailedUris.Add(CurrentUri);
								FailureMessages.Add(mse.X());
								Error = null;
								}
							else
								{
								throw mse;
								}
							}
						}
					}
				finally
					{
					// Complete runs whether the loop finishes or throws.
					Complete();
					}
				
				if (Error != null)
					{
					throw Error;
					}
				
				// write state
				if (store != null && Receiver != null)
					{
					// Indexes are written back only when a store was loaded and a Receiver exists,
					// replacing the entry under the same key.
					state = new SavedIndexState();
					state.Indexes = ((RelationalJsonHandler) Receiver).a();
					store.Nr("jsonsavedindexes", state);
					}
				}
			}
		
		public void OnPageBegin(ActionContext _rowSet)
			{
			// Page-begin and page-next events both deliver a row, so both go through HandleRow.
			HandleRow(_rowSet);
			}
		
		public void OnPageEnd(ActionContext _rowSet)
			{
			// nothing to do
			}
		
		public void OnPageNext(ActionContext _rowSet)
			{
			HandleRow(_rowSet);
			}
		
		/// <summary>
        /// Receives notification from the sub-parser that a forward event has occurred and provides access
        /// to a result set instance.
        /// </summary>
		private void HandleRow(ActionContext _rowSet)
			{
			// CallDepth counts the rows handled and nothing in this class resets it, so the result
			// checks below run on the first row only.
			CallDepth++;
			
			HttpRequest row = _rowSet.gN();
			
			if (CallDepth == 1)
				{
				// If the result code path was mapped, a row.Oq("", 0) value that differs from
				// resultsuccesscode, ignoring case, throws with that value as the message;
				// otherwise a mapped error message path throws whatever its value.
				if (row.gF().ContainsKey("resultcodexpath"))
					{
					if (!row.Oq("", 0).ToLower().Equals(_rowSet.uO("resultsuccesscode").ToLower()))
						{
						throw new ConnectorException("JSONGetOps", row.Oq("", 0));
						}
					}
				else
					{
					if (row.gF().ContainsKey("errormsgxpath"))
						{
						throw new ConnectorException("JSONGetOps", row.Oq("", 0));
						}
					}
				}
			
			if (PushRowsNext)
				{
				// rows@next is filled from StringUtil.fQ of the running count, which is 3 on the
				// third row.
				row.OL("rows@next", StringUtil.fQ(CallDepth));
				}
			
			if (PushResponseHeaders != null && ResponseHandler != null)
				{
				KeyedMap<String, String> headers = ResponseHandler.o();
				
				foreach (string idx in PushResponseHeaders)
					{
					// Each configured name adds a column such as "header:content-type", holding
					// the value ResponseHandler reports for that name.
					row.OL("header:" + idx, headers.Q(idx));
					}
				}
			if (PushResponseCookies != null && ResponseHandler != null)
				{
				KeyedMap<String, String> cookies = ResponseHandler.G();
				
				foreach (string idx in PushResponseCookies)
					{
					row.OL("cookie:" + idx, cookies.Q(idx));
					}
				}
			
			// add resource URI at this row, if specified
			if (IncludeResourceColumns)
				{
				row.OL(JsonTableColumnsParser.ResourceUriColumnName.ToLower(), CurrentUri);
				}
			
			// any additional columns are always added
			if (ReflectedElementValues != null)
				{
				// The first row adds the reflected columns by name and caches their indexes; later
				// rows set them through the cached indexes and drop the names array.
				if (CallDepth == 1)
					{
					// cache names
					this.ReflectedColumnIndexes = new int[ReflectedElementValues.Length];
					
					for (int index = 0; index < ReflectedElementNames.Length; index++)
						{
						row.OL(ReflectedElementNames[index], ReflectedElementValues[index]);
						this.ReflectedColumnIndexes[index] = row.gs(ReflectedElementNames[index]);
						}
					}
				else
					{
					// release refs
					this.ReflectedElementNames = null;
					
					for (int index = 0; index < ReflectedElementValues.Length; index++)
						{
						row.OL(this.ReflectedColumnIndexes[index], ReflectedElementValues[index]);
						}
					}
				}
			
			if (CurrencyNames != null)
				{
				using (ItemEnumerator<string> iter = CurrencyNames.i())
					{
					while (iter.MoveNext())
						{
						String name = iter.get_Current();
						String value_Renamed = row.uu(name);
						// Non-empty currency columns are rewritten in place with StringUtil.fX.
						if (!StringUtil.Jf(value_Renamed))
							{
							value_Renamed = StringUtil.fX(value_Renamed);
							row.OL(name, value_Renamed);
							}
						}
					}
				}
			
			// gH is called only after every extra column has been added to the row.
			_rowSet.gH();
			}
		
		public ParamList<String> Finish()
			{
			// Returns the uris recorded as failed while errors were pushed into the result set.
			return FailedUris;
			}
		
		public ParamList<String> GetFailureMessages()
			{
			return FailureMessages;
			}
		
		internal bool PushRowsNext = false;
		internal bool PushErrorsInResultSet = false;
		internal ParamList<String> FailedUris = new ParamList<String>();
		internal ParamList<String> FailureMessages = new ParamList<String>();
		internal bool IncludeResourceColumns = false;
		internal String CurrentUri = null;
		internal String[] ReflectedElementNames = null;
		internal String[] ReflectedElementValues = null;
		internal int[] ReflectedColumnIndexes = null; // cached index values after the first row
		internal String[] PushResponseHeaders = null;
		internal String[] PushResponseCookies = null;
		internal int CallDepth = 0;
		}
}
