/*
 * Provides XML data-provider commands that read settings from an IExecutionContext and drive
 * parsers or writers. XmlGetOperation sets up an XmlColumnReader for XMLTABLE format or a
 * KeyedTableWriter for XML format, runs each uri through iN, and gets each produced row back in
 * ProcessRow, which adds extra columns before passing the row on. XmlStreamTableParser does a
 * similar setup with a ParentTableWriter, but uses the rows it gets back to gather column names
 * and types, then emits one schema row per column in WriteSchema. OpenHandleOperation and
 * WriteNodeOperation open a handle and write nodes through XmlHandleRegistry. SavedIndexState
 * carries a KeyedTableWriter snapshot in a StateStore under "xmlsavedindexes".
 */
using System;
using System.Collections.Generic;

			namespace XmlDataProvider
			{
			
				/// <summary>
				/// Acts both as the command and as the IRowSink that its own reader or writer calls
				/// back. Execute must run first: it sets Context and the fields that ProcessRow
				/// reads for every row.
				/// </summary>
				internal class XmlGetOperation : OperationBase, ICommand, IRowSink
				{	
						/// <summary>
						/// Set at the start of Execute. ProcessRow reads and pushes rows through
						/// this saved context, not through the context passed to ProcessRow.
						/// </summary>
						internal IExecutionContext Context;
						
						/// <summary>
						/// Stays null unless at least one currencyname setting exists. ProcessRow
						/// skips currency handling when it is null.
						/// </summary>
						internal ItemList2<string> CurrencyNames;
						
						/// <summary>
						/// When true, each row gets a "rows@next" column built from the running
						/// RowCount.
						/// </summary>
						internal bool PushRowsNext = false;
						
			/// <summary>
			/// When true, a uri that fails or yields no rows is recorded in FailedUris and
			/// ErrorMessages and the loop goes on. When false, ProviderException propagates.
			/// </summary>
			internal bool PushErrorsInResultSet = false;
			
			/// <summary>
			/// Parallel to ErrorMessages: entry k of each list describes the same failed uri.
			/// Execute clears both before its uri loop.
			/// </summary>
			internal ItemList2<string> FailedUris = new ItemList2<string>();
			
			internal ItemList2<string> ErrorMessages = new ItemList2<string>();
			
			/// <summary>
			/// Read from the Limit setting. When it is positive and smaller than PageSize, it
			/// replaces the local page size.
			/// </summary>
			internal int Limit = 0;
			
			/// <summary>
			/// Set from the includeresourcecolumns setting, not from any error. When true, every
			/// row gets the current uri in the resource column.
			/// </summary>
			internal bool PendingError = false;
			
			/// <summary>
			/// The uri being processed. ProcessRow writes it into the resource column, so it must
			/// be set before iN runs for that uri.
			/// </summary>
			internal string CurrentUri = null;
			
			/// <summary>
			/// Parallel to ReflectedElementValues by index. ProcessRow reads it only on the first
			/// row and sets it to null on later rows.
			/// </summary>
			internal string[] ReflectedElementNames = null;
			
			internal string[] ReflectedElementValues = null;
			
			/// <summary>
			/// Column positions recorded on the first row. Later rows write reflected values by
			/// these positions instead of by name.
			/// </summary>
			internal int[] ReflectedColumnIndexes = null;
			
			/// <summary>
			/// Stored lowercased, so header columns are named and looked up in lowercase.
			/// </summary>
			internal string[] PushResponseHeaders = null;
			
			internal string[] PushResponseCookies = null;
			
			/// <summary>
			/// Counts ProcessRow calls across all uris of the run. Execute compares its value
			/// before and after each uri to spot a uri that produced no rows.
			/// </summary>
			internal int RowCount = 0;
						public string GetName()
						{
							string ovRetVal = "";
							return ovRetVal;
						}
						
						public void Execute(IExecutionContext _store)
						{
							// Saved before anything else, because iN can call ProcessRow, which
							// uses Context.
							Context = _store;

							bool _iniBool;
							
							SavedIndexState indexes;
							
							StateStore xsCore;
							
							int pcount;
							int i;
							string io;
							
							int drPageSize;
							
							string sParentTablePath;
							
							int collectionMode;
							
							SeenSet mapParser;
							
							SeenSet aggParser;
							
							string cp;
							
							SeenSet colNameValMap;
							
							ItemList2<string> colList;
							
							int limitofInt;
							int tmpIntVal;

							// When parsedata resolves to false, only the first uri is handed to iN
							// and the method returns. None of the parser, writer, error-collection
							// or state-store setup below applies in that case.
							_iniBool = StringHelper.bL(_store.Ys("parsedata"), true);
							
							if (!_iniBool)
							{

								iN(_store, _store.Jb("uri", 0));	


								return;
							}
							
							

							// _iniBool is reused here for pageidcolumns. When it is true, the
							// saved writer indexes are loaded now and saved again after the uri
							// loop.
							_iniBool = StringHelper.bL(_store.Ys("pageidcolumns"), false);
							
							PushErrorsInResultSet = StringHelper.bL(_store.Ys("pusherrorsinresultset"), false);
							
							PendingError = StringHelper.bL(_store.Ys("includeresourcecolumns"), false);
							
							indexes = null;
							xsCore = null;
							
							if (_iniBool)
							{
								xsCore = (StateStore)_store.Yb("statestore");
								indexes = (SavedIndexState)xsCore.br("xmlsavedindexes");
							}
							

							pcount = _store.YJ("pushresponseheader");
							

							if (pcount > 0)
							{

								PushResponseHeaders = new string[pcount];
								

								for(i = 0; i < pcount; i++)
								{
									// Lowercased so it matches the lowercase lookup made in
									// ProcessRow. For example, "Content-Type" becomes the column
									// "header:content-type".
									io = _store.Jb("pushresponseheader", i).ToLower();

									PushResponseHeaders[i] = io;
								}
							}
																
							pcount = _store.YJ("pushresponsecookie");
							
							if (pcount > 0)
							{
								PushResponseCookies = new string[pcount];
								

								for(i = 0; i < pcount; i++)
								{

									// Cookie names keep their case, unlike header names.
									io = _store.Jb("pushresponsecookie", i);
									
									PushResponseCookies[i] = io;
								}
							}
							
							PushRowsNext = StringHelper.bL(_store.Ys("pushrowsnext"), false);
							
							Limit = StringHelper.bE(_store.Ys("Limit"), 0);
							
							drPageSize = StringHelper.bE(_store.Ys("PageSize"), 1000);
							// Example: Limit 50 with PageSize 1000 gives 50. Limit 0, or Limit
							// 2000, leaves 1000.
							if (Limit > 0 && Limit < drPageSize)
							{
								drPageSize = Limit;
							}
							
							sParentTablePath = _store.Ys("parenttablepath");
							
							
							// AggregateMode.w applies unless collectionmode, after upper-casing,
							// equals PUSHEACHENTRY. In that case AggregateMode.J applies.
							collectionMode = AggregateMode.w;
							
							
							if (StringHelper.bt(_store.Ys("collectionmode"), "DELIMITED").ToUpper().Equals("PUSHEACHENTRY"))
							{
								collectionMode = AggregateMode.J;
							}

							// m is a base member. base.o is set from comparing the upper-cased
							// decoding value with NONE through PathComparer.q.
							m = StringHelper.bt(_store.Ys("decoding"), "NONE").ToUpper();

							if (PathComparer.q(m, "NONE"))
							{
								base.o = true;
							}
							else
							{
								base.o = false;
							}

							// The list is created only when the loop runs at least once. Zero
							// currency names therefore leaves CurrencyNames null.
							for (i = 0; i < _store.Cg().YC("currencyname"); i++)
							{
								if (CurrencyNames == null)
								{
									CurrencyNames = new ItemList2<string>();
								}
								CurrencyNames.Add(_store.Jb("currencyname", i));
							}


							mapParser = new SeenSet();
							
							// Paths and names are paired by position, so their counts must match.
							// Otherwise an exception is thrown before any parsing starts.
							if (_store.YJ("elementmappath") != _store.YJ("elementmapname"))
							{
								throw new ProviderException("XMLGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
							}
							

							for(i = 0; i < _store.Cg().YC("elementmappath"); i++)
							{
								mapParser.G(_store.Jb("elementmappath", i), _store.Jb("elementmapname", i));
							}

							aggParser = new SeenSet();
							
							if (_store.YJ("aggregatepath") != _store.YJ("aggregatename"))
							{
								throw new ProviderException("XMLGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
							}
							
							for(i = 0; i < _store.Cg().YC("aggregatepath"); i++)
							{
								aggParser.G(_store.Jb("aggregatepath", i), _store.Jb("aggregatename", i));
							}
							

							// These entries use the fixed names "resultcodexpath" and
							// "errormsgxpath", which ProcessRow looks for in the columns of the
							// first row.
							if (!StringHelper.LJ(_store.Ys("resultcodexpath")))
							{
								mapParser.G(_store.Ys("resultcodexpath"), "resultcodexpath");
							}
							
							if (!StringHelper.LJ(_store.Ys("resultsuccesscode")))
							{
								mapParser.G(_store.Ys("resultsuccesscode"), "resultsuccesscode");
							}
							
							if (!StringHelper.LJ(_store.Ys("errormessagexpath")))
							{
								mapParser.G(_store.Ys("errormessagexpath"), "errormsgxpath");
							}

							// Names and values are paired by index. A count mismatch throws before
							// the arrays are built.
							if (_store.YJ("reflectedelementname") > 0)
							{
								if (_store.YJ("reflectedelementname") != _store.YJ("reflectedelementvalue"))
								{
									throw new ProviderException("JSONGetOps", "You must specify an reflectedelementvalue for each reflectedelementname, and vice versa.");
								}
								
								pcount = _store.Cg().YC("reflectedelementname");
								ReflectedElementNames = new string[pcount];
								ReflectedElementValues = new string[pcount];
								
								for(i = 0; i < pcount; i++)
								{
									ReflectedElementNames[i] = _store.Jb("reflectedelementname", i);

									ReflectedElementValues[i] = _store.Jb("reflectedelementvalue", i);

								}

							}

							// Only XML and XMLTABLE are accepted, compared after upper-casing, so
							// "xmltable" is valid.
							cp = StringHelper.bt(_store.Ys("XMLFormat"), "XML").ToUpper();
							
							if (!(cp.Equals("XML") || cp.Equals("XMLTABLE")))
							{
								throw new ProviderException("xmlStreamTableColumnsParser", "Invalid xmlFormat specified: " + cp);
							}



							// The XMLTABLE path hands this object to XmlColumnReader as the row
							// sink. All options are set first, and A.L() is called last.
							if (cp.Equals("XMLTABLE"))
							{
								A = new XmlColumnReader(_store);
								
								A.H((IRowSink)this);
								A.u(mapParser);




								A.G(_store.Ys("rowspath"));
								

								A.P(_store.Ys("columnnamepath"));

								A.T(_store.Ys("columnvaluepath"));
								
								A.wn(collectionMode);
								A.wf(false);
								
								A.wJ(StringHelper.bt(_store.Ys("qualifycolumns"), "none"));
								A.ww(StringHelper.bE(_store.Ys("dropprefixcount"), 0));
								A.wl(StringHelper.bE(_store.Ys("flattenrowlimit"), 0));
								
								colNameValMap = new SeenSet();
								
								// Row column names and aliases are paired by index. A count
								// mismatch throws before the map is built.
								if (_store.YJ("rowcolumnmapname") != _store.YJ("rowcolumnmapalias"))
								{
									throw new ProviderException("XMLGetOps", "You must specify an rowcolumnmapname for each rowcolumnmapalias, and vice versa.");
								}
								

								for(i = 0; i < _store.Cg().YC("rowcolumnmapname"); i++)
								{
									colNameValMap.G(_store.Jb("rowcolumnmapname", i), _store.Jb("rowcolumnmapalias", i));
								}
								
								A.n(colNameValMap);
								
								
								
								A.L();
								
								
								

							}
							else
							{
								// The XML path configures a KeyedTableWriter with this object as
								// its row sink.
								W = new KeyedTableWriter(_store);
								
								W.B(this);								
								W.u(StringHelper.bL(_store.Ys("getallrepeatelementtags"), false));
								
								W.a(StringHelper.bL(_store.Ys("pushattributes"), false));
								W.n(StringHelper.bt(_store.Ys("acceptcontenttype"), ""));
								W.sp(StringHelper.bL(_store.Ys("identifyaggregates"), false));
								
								W.E(collectionMode);
								
								// Only the first character of pathdelimiter is used; for example,
								// "::" gives ':'.
								W.M(StringHelper.bt(_store.Ys("pathdelimiter"), ".")[0]);
								
								W.d(StringHelper.bt(_store.Ys("valuedelimiter"), ","));

								W.R(StringHelper.bt(_store.Ys("qualifycolumns"), "none"));
								W.O(StringHelper.bE(_store.Ys("dropprefixcount"), 0));
								W.H(StringHelper.bE(_store.Ys("flattenrowlimit"), 0));

								W.lV(StringHelper.bL(_store.Ys("pushoutervaluerow"), false));
								((KeyedTableWriter)W).SetOutputMode(StringHelper.bt(_store.Ys("datamodel"), ""));
								((KeyedTableWriter)W).V(false);
								((KeyedTableWriter)W).SetOutputEnabled(StringHelper.bL(_store.Ys("pushkeycolumn"), true));
								((KeyedTableWriter)W).SetIdColumnName(StringHelper.bt(_store.Ys("keycolumnname"), ""));
								((KeyedTableWriter)W).SetNameSeparator(StringHelper.bt(_store.Ys("keycolumntabledelimiter"), ":"));
								((KeyedTableWriter)W).SetRootPath(sParentTablePath);
								
								// A snapshot exists only when pageidcolumns was true. It is
								// restored before any uri is parsed.
								if (indexes != null)
								{
									((KeyedTableWriter)W).RestoreSnapshot(indexes.Indexes);
								}

								colList = new ItemList2<string>();
								
								for(i = 0; i < _store.Cg().YC("repeatelement"); i++)
								{
									colList.Add(_store.Jb("repeatelement", i));
								}

								W.sQ(mapParser);
								W.sl(aggParser);
								W.se(colList);
							}

							// Cleared so that GetFailedUris and GetErrorMessages report only this
							// run.
							FailedUris.Clear();
							
							ErrorMessages.Clear();
							
							limitofInt = _store.YJ("uri");
							
							if (limitofInt > 1)
							{
								base.L = false;
							}

							// The finally block makes M() run whether or not an exception leaves
							// the loop.
							try
							{
								for(i = 0; i < limitofInt; i++)
								{

									// Remember the row count to detect sources that produced no rows.
									tmpIntVal = RowCount;

									try 
									{
										// W.H() is called before each uri, only on the XML path
										// where a writer was created.
										if (W != null)
										{
											W.H();
										}
										
										CurrentUri = _store.Jb("uri", i);
										
										// Rows found in this uri arrive through ProcessRow during
										// this call and raise RowCount.
										iN(_store, CurrentUri);
										
										// A stored error U is recorded and cleared, so the final
										// throw after the loop skips it. Otherwise, if RowCount
										// did not change (for example 10 before and 10 after), the
										// uri is recorded as having no results.
										if (PushErrorsInResultSet)
										{
											if (U != null)
											{
												FailedUris.Add(CurrentUri);
												ErrorMessages.Add(U.c());
												U = null;
											}
											else
											{
												if (tmpIntVal == RowCount)
												{
													FailedUris.Add(CurrentUri);
													ErrorMessages.Add("No results found in the file.  May be invalid XML or an incorrect XML document structure for the table.");
												}
											}
										}
									}
									catch (ProviderException uex)
									{
										// When errors are collected, the exception is recorded
										// against the uri and the loop moves to the next uri.
										// Otherwise it propagates, after M() runs in the finally
										// block.
										if (PushErrorsInResultSet)
										{
											FailedUris.Add(_store.Jb("uri", i));
											
											ErrorMessages.Add(uex.c());
											
											U = null;
										}
										else
										{
											throw uex;
										}
									}
								}
							}
							finally
							{
								M();
							}

							
							// The snapshot is saved only when pageidcolumns fetched a state store
							// and a KeyedTableWriter exists. It is saved before U is thrown below,
							// so it is kept even when the run ends in an error.
							if (xsCore != null && W != null)
							{
								indexes = new SavedIndexState();
								indexes.Indexes = ((KeyedTableWriter)W).CreateSnapshot();
								xsCore.@or("xmlsavedindexes", indexes);
							}
							
							// U can still be set here only when errors are not being collected,
							// because collection clears it after each uri.
							if (U != null)
							{
								throw U;
							}
							
						}

						//======================================
						// Writing values
						//======================================						
						public void ProcessRow(IExecutionContext _store)
						{
							
							// Incremented first, so the first row sees RowCount 1. That is the row
							// where result codes are checked and reflected column positions are
							// recorded.
							RowCount = RowCount + 1;

							IRequestParameters vals = Context.Co();
							CountingMap<string, string> map;
							
							// Only the first row is checked. If a resultcodexpath column exists,
							// its value is compared case-insensitively with the resultsuccesscode
							// setting, and a mismatch throws with that value as the message. If
							// only errormsgxpath exists, that column always throws.
							if (RowCount == 1)
							{
								if (vals.Cb().ContainsKey("resultcodexpath"))
								{
									if (!vals.sN("", 0).ToLower().Equals(_store.Ys("resultsuccesscode").ToLower()))
									{
										throw new ProviderException("JSONGetOps", vals.sN("", 0));
									}
									
								}
								else if (vals.Cb().ContainsKey("errormsgxpath"))
								{
									throw new ProviderException("JSONGetOps", vals.sN("", 0));
								}
							}
							
							if (PushRowsNext)
							{
								vals.sX("rows@next", StringHelper.LD(RowCount));
							}


							// Header columns are added only when headers were configured and
							// base.n is not null. Each value is looked up in base.n.u() by the
							// lowercased header name.
							if ((PushResponseHeaders != null) && (base.n != null))
							{
								map = base.n.u();

								foreach (string val in PushResponseHeaders)
								{
									vals.sh("header:" + val, map.T(val));
								}
							}
							
							// Cookie values are looked up in base.n.L() by the cookie name as
							// configured, and written under "cookie:" plus that name.
							if ((PushResponseCookies != null) && (base.n != null))
							{
								map = base.n.L();

								foreach (string val in PushResponseCookies)
								{
									vals.sh("cookie:" + val, map.T(val));
								}
							}
							
							if (PendingError)
							{
								// The data column uses the lowercased name ("_resourceuri"), while
								// the schema in XmlStreamTableParser uses ResourceUriColumnName as
								// written.
								vals.sh(XmlStreamTableParser.ResourceUriColumnName.ToLower(), CurrentUri);
							}

							if (ReflectedElementValues != null)
							{
								// The first row writes each reflected value by name and caches the
								// column position that results. Later rows write by cached
								// position, which needs ReflectedColumnIndexes from the first row.
								if (RowCount == 1)
								{
									ReflectedColumnIndexes = new int[ReflectedElementValues.Length];
									
									for (int x = 0; x < ReflectedElementValues.Length; x++)
									{
										vals.sh(ReflectedElementNames[x], ReflectedElementValues[x]);
										ReflectedColumnIndexes[x] = vals.Cg(ReflectedElementNames[x]);
									}
								}
								else
								{
									ReflectedElementNames = null;
									for (int x = 0; x < ReflectedElementValues.Length; x++)
									{
										vals.sh(ReflectedColumnIndexes[x], ReflectedElementValues[x]);
									}
								}
							}

							
							// Each configured currency column that has a value is replaced by the
							// result of StringHelper.sZ. The enumerator is disposed in finally
							// even if a step throws.
							if (CurrencyNames != null)
							{
								var	moneyColumnValueIterator = CurrencyNames.Up();
								
								try
								{
									while (moneyColumnValueIterator.MoveNext())
									{
										
										String ue = moneyColumnValueIterator.Current;
						
										string moneyColumn = vals.YY(ue);
										
										if (!StringHelper.LJ(moneyColumn))
										{
											moneyColumn = StringHelper.sZ(moneyColumn);
											
											vals.sh(ue, moneyColumn); 
										}
									}
								}
								finally
								{
									if (moneyColumnValueIterator != null)
									{
										((IDisposable)moneyColumnValueIterator).Dispose();
									}
								}
							}
							
							// Called last, so every column added above must already be set on the
							// row by this point.
							Context.CJ();



						}
						
						public ItemList2<string> GetFailedUris()
						{
							// Returns the field itself, not a copy, so a later Execute clears and
							// refills what the caller holds.
							ItemList2<string> ovRetVal = FailedUris;
							return ovRetVal;
						}
						
						public ItemList2<string> GetErrorMessages()
						{
							ItemList2<string> ovRetVal = ErrorMessages;
							return ovRetVal;
						}

				}

			}

			
			namespace XmlDataProvider
			{
			
				/// <summary>
				/// Holds the KeyedTableWriter snapshot across runs. XmlGetOperation stores it under
				/// "xmlsavedindexes" after parsing and reads it back when pageidcolumns is true.
				/// </summary>
				internal sealed class SavedIndexState : ResourceHolderBase
				{	
						
						public ResultState Indexes;
						
						public void Reset()
						{
						}

				}

			}
			
			namespace XmlDataProvider
			{
			
				/// <summary>
				/// Opens a handle from either a uri or inline text and writes its id to the
				/// "handle" output. When both are given, the uri is used and the text is ignored.
				/// </summary>
				internal class OpenHandleOperation : ICommand
				{	
						public string GetName()
						{
							string ovRetVal = "";
							return ovRetVal;
						}
						public void Execute(IExecutionContext _store)
						{
							string sURI = _store.Ys("uri");
							
							String sText = _store.Ys("text");
							
							String sMode = StringHelper.bt(_store.Ys("mode"), "READ").ToUpper();

							

							String sHandle;
							
							int intMode;

							// The mode must be READ or WRITE after upper-casing. Any other value
							// throws before anything is opened.
							if (!(sMode.Equals("READ") || sMode.Equals("WRITE")))
							{
								throw new ProviderException("Open", "Open requires Mode to be READ or WRITE");
							}
							
							sHandle = null;

							// Throws only when StringHelper.LJ holds for both uri and text,
							// meaning neither was supplied.
							if (StringHelper.LJ(sURI) && StringHelper.LJ(sText))
							{
								throw new ProviderException("Open", "URI or Text must be supplied.");
							}

							if (!StringHelper.LJ(sURI))
							{
								// READ maps to 1 and WRITE to 2. Inline text always uses 3,
								// whatever the mode.
								intMode = sMode.Equals("READ") ? 1 : 2;
								sHandle = XmlHandleRegistry.OpenHandle(intMode, _store.Ys("uri"), _store.Ys("schemafile"), _store);
							}
							else if (!StringHelper.LJ(sText))
							{
								sHandle = XmlHandleRegistry.OpenHandle(3, sText, _store.Ys("schemafile"), _store);
							}
							
							// The handle is written before _store.CJ(), so it is part of that
							// output.
							_store.Jf("handle", sHandle);
							
							_store.CJ();
						}

				}

			}

			
			namespace XmlDataProvider
			{
			
				/// <summary>
				/// Writes one kind of node through a writer handle. The type name maps to a code,
				/// and the name, value and namespace settings are gathered into lists.
				/// </summary>
				internal class WriteNodeOperation : ICommand
				{	
						public string GetName()
						{
							string ovRetVal = "";
							return ovRetVal;
						}
						public void Execute(IExecutionContext _store)
						{
							
							XmlWriterHandle handle = XmlHandleRegistry.GetWriterHandle(_store, _store.Ys("handle"));



							string type;
							int intType;
							
							ObservableList<string> vNames;
							
							ObservableList<string> vValues;
							
							ObservableList<string> vNamespaces;
							int limitofInt;

							try
							{
								// The type is matched after upper-casing. For example, "cdata"
								// maps to 5.
								type = StringHelper.bt(_store.Ys("type"), "ELEMENT").ToUpper();

								// -1 is only a placeholder. Every unmatched type throws, so
								// WriteNodes never receives -1.
								intType = -1;

								if (type.Equals("ELEMENT"))
								{
									intType = 1;
								}
								else if (type.Equals("ENDELEMENT"))
								{
									intType = 2;
								}
								else if (type.Equals("ATTRIBUTE"))
								{
									intType = 3;
								}
								else if (type.Equals("STRING"))
								{
									intType = 4;
								}
								else if (type.Equals("CDATA"))
								{
									intType = 5;
								}
								else if (type.Equals("COMMENT"))
								{
									intType = 6;
								}
								else if (type.Equals("RAW"))
								{
									intType = 7;
								}
								else
								{
									throw new ConnectorException("Unknown input type.");
								}

								// Each list keeps the order of its settings. No count check links
								// the three lists.
								vNames = new ObservableList<string>();
								
								limitofInt = _store.YJ("name");
								
								for(int i = 0; i < limitofInt; i++)
								{
									vNames.Add(_store.Jb("name", i));
								}
								
								
								vValues = new ObservableList<string>();
								
								limitofInt = _store.YJ("value");
								
								for(int i = 0; i < limitofInt; i++)
								{
									vValues.Add(_store.Jb("value", i));
								}

								vNamespaces = new ObservableList<string>();
								
								limitofInt = _store.YJ("namespace");
								
								for(int i = 0; i < limitofInt; i++)
								{
									vNamespaces.Add(_store.Jb("namespace", i));
								}



								
								
								XmlHandleRegistry.WriteNodes(handle, intType, vNames, vValues, vNamespaces);

							}
							
							
							finally
							{
								// handle.G() runs only when the handle setting passes the same
								// StringHelper.LJ test that OpenHandleOperation uses for a value
								// not supplied. A handle named explicitly by the caller is left
								// alone.
								if (handle != null && StringHelper.LJ(_store.Ys("handle")))
								{
									handle.G();
								}
							}

						}

				}

			}
			
			
			namespace XmlDataProvider
			{
			
				/// <summary>
				/// Infers a table schema from a document. Execute parses only the first uri.
				/// ProcessRow collects column names and feeds up to RowScanDepth rows into TypeMap.
				/// WriteSchema then emits one schema row per column, plus an optional resource
				/// column.
				/// </summary>
				internal class XmlStreamTableParser : OperationBase, ICommand, IRowSink
				{	
						
						/// <summary>
						/// Built in the constructor from DefaultTypeMappings.V() with Y set to
						/// true. It collects each column's values and later yields the type and
						/// size used in the schema.
						/// </summary>
						internal ColumnTypeMap TypeMap;
						
						internal char PathDelimiter = '.';
						
						/// <summary>
						/// Set from TypeDetectionScheme. When false, every column is forced to
						/// "string" after each value is recorded.
						/// </summary>
						internal bool RowScanDetection = true;
						
						/// <summary>
						/// A value of 0 or less means no limit. With 100, row 101 and every later
						/// row call R() and are ignored.
						/// </summary>
						internal int RowScanDepth = 0;
						
						/// <summary>
						/// Exclusion paths relative to their repeat element and converted with
						/// PathDelimiter. ProcessRow drops matching columns.
						/// </summary>
						internal ItemList2<string> ExcludedColumnPaths = new ItemList2<string>();
						
						internal int DataModelKind = 0;
						
						internal string XmlFormat = "XML";
						
						internal string ParentTableName = "";
						
						internal string KeyColumnName = "";
						
						/// <summary>
						/// Parallel to ColumnPositions: entry i names the column, and
						/// ColumnPositions[i] is its position in the row.
						/// </summary>
						internal string[] ColumnNames = null;
						
						internal int[] ColumnPositions = null;
						
						/// <summary>
						/// Records the first index of each column seen with more than one value,
						/// that is, where current_row.YC of its position exceeds 1.
						/// </summary>
						internal CountingMap<string,int> ColumnIndexByName = new CountingMap<string,int>();
						
						internal int RowCounter = 0;

						public XmlStreamTableParser()
						{
							DefaultTypeMappings os1 = DefaultTypeMappings.V();
							
							os1.Y = true;
							
							TypeMap = new ColumnTypeMap(os1);
						}

						public string GetName()
						{
							string ovRetVal = "";
							return ovRetVal;
						}
						

						
						public void Execute(IExecutionContext _store)
						{
							// Row-scan type detection applies only when TypeDetectionScheme,
							// defaulting to "rowscan", passes StringHelper.bo against "rowscan".
							String autosort_str = StringHelper.bt(_store.Ys("TypeDetectionScheme"), "rowscan");
							
							RowScanDetection = StringHelper.bo(autosort_str, "rowscan");



							// DOCUMENT, FLATTENEDDOCUMENTS and RELATIONAL map to 0, 1 and 2. The
							// upper-cased string itself is also passed to SetOutputMode below.
							string iDataModel = StringHelper.bt(_store.Ys("DataModel"), "DOCUMENT").ToUpper();
							
							if (iDataModel.Equals("DOCUMENT"))
							{
								DataModelKind = 0;
							}
							else if (iDataModel.Equals("FLATTENEDDOCUMENTS"))
							{
								DataModelKind = 1;
							}
							else if (iDataModel.Equals("RELATIONAL"))
							{
								DataModelKind = 2;
							}
							else
							{
								throw new ProviderException("XMLStreamTablesParser", "Invalid DataModel specified: " + iDataModel);
							}


							XmlFormat = StringHelper.bt(_store.Ys("XMLFormat"), "XML").ToUpper();
							
							if (!(XmlFormat.Equals("XML") || XmlFormat.Equals("XMLTABLE")))
							{
								throw new ProviderException("XMLStreamTableColumnsParser", "Invalid XMLFormat specified: " + XmlFormat);
							}

							var sourceRowOpParser = new SeenSet();
							
							if (!StringHelper.LJ(_store.Ys("resultcodexpath")))
							{
								sourceRowOpParser.G(_store.Ys("resultcodexpath"), "resultcodexpath");
							}
							
							if (!StringHelper.LJ(_store.Ys("resultsuccesscode")))
							{
								sourceRowOpParser.G(_store.Ys("resultsuccesscode"), "resultsuccesscode");
							}
							
							if (!StringHelper.LJ(_store.Ys("errormessagexpath")))
							{
								sourceRowOpParser.G(_store.Ys("errormessagexpath"), "errormsgxpath");
							}

							// Read before parsing, because ProcessRow checks it on every row.
							RowScanDepth = StringHelper.bE(_store.Ys("RowScanDepth"), 100);
							
							PathDelimiter = StringHelper.bt(_store.Ys("pathdelimiter"), ".")[0];
							
							ParentTableName = _store.Ys("parenttablename");
							
							// Also used by WriteSchema to build References and to cut the key
							// suffix off child key column names.
							KeyColumnName = StringHelper.bt(_store.Ys("keycolumnname"), "_id");

							if (XmlFormat.Equals("XMLTABLE"))
							{

								A = new XmlColumnReader(_store);
								
								A.H((IRowSink)this);
								
								A.M(false);

								A.u(sourceRowOpParser);




								A.G(_store.Ys("rowspath"));
								

								A.P(_store.Ys("columnnamepath"));

								A.T(_store.Ys("columnvaluepath"));
								
								A.wJ(StringHelper.bt(_store.Ys("qualifycolumns"), "none"));
								A.ww(StringHelper.bE(_store.Ys("dropprefixcount"), 0));
								A.wl(StringHelper.bE(_store.Ys("flattenrowlimit"), 0));
								
								A.L();
							}
							else
							{

								// The XML path uses a ParentTableWriter with this object as the
								// row sink. WriteSchema later reads its path maps and key names.
								base.W = new ParentTableWriter(_store);
								base.W.B(this);
								base.W.P(false);

								base.W.M(PathDelimiter);
								base.W.a(StringHelper.bL(_store.Ys("pushattributes"), false));
								base.W.R(StringHelper.bt(_store.Ys("qualifycolumns"), "none"));
								base.W.O(StringHelper.bE(_store.Ys("dropprefixcount"), 0));
								base.W.H(StringHelper.bE(_store.Ys("flattenrowlimit"), 0));

								base.W.n(StringHelper.bt(_store.Ys("AcceptContentType"), ""));
								((ParentTableWriter)(base.W)).SetOutputMode(iDataModel);
								
								((ParentTableWriter)(base.W)).SetKeyEnabled(StringHelper.bL(_store.Ys("pushkeycolumn"), true));
								((ParentTableWriter)(base.W)).SetIdColumnName(KeyColumnName);
								((ParentTableWriter)(base.W)).SetParentTablesMode(StringHelper.bt(_store.Ys("prefixcolumns"), "NONE"));
								((ParentTableWriter)(base.W)).SetNameSeparator(StringHelper.bt(_store.Ys("columnprefixdelimiter"), ":"));
								
								((ParentTableWriter)(base.W)).SetRootName(StringHelper.bt(_store.Ys("parenttablepath"), ""));
								
								((ParentTableWriter)(base.W)).B(StringHelper.bE(_store.Ys("FlattenArrays"), 0));
								((ParentTableWriter)(base.W)).c(StringHelper.bL(_store.Ys("FlattenObjects"), true));
								
								((ParentTableWriter)(base.W)).u(StringHelper.bL(_store.Ys("xpathoutputprefix"), false));

								var colList = new ItemList2<string>();
								
								for(int i = 0; i < _store.Cg().YC("repeatelement"); i++)
								{
									colList.Add(PathHelper.j(_store.Jb("repeatelement", i)));
								}
								
								// With no repeatelement given, "/" is used, so the list always has
								// at least one entry for the exclusion matching below.
								if (colList.Ue() == 0)
								{
									colList.Add("/");
								}
								
								// Each exclude path is made relative to the first repeat element
								// that is its prefix. An exact match yields null and the path is
								// skipped. Root "/" passes offset 1. For "/a/b" and "/a/b/c",
								// offset 5 is passed to skip the separator. With no matching
								// prefix, the full path is kept.
								var excludeMap = new CountingMap<string,string>();
								
								for (int i = 0; i < _store.Cg().YC("excludecolumnpaths"); i++)
								{
									string thisone = PathHelper.j(_store.Jb("excludecolumnpaths", i));
									
									string modifiedInclude = thisone;
									
									var e = colList.Up();

									try
									{
										while (e.MoveNext())
										{
											string include = e.Current;
											
											if (thisone.StartsWith(include))
											{
												if (thisone.Length == include.Length)
												{
													modifiedInclude = null;
												}
												else
												{
													if (include.Length == 1)
													{
														modifiedInclude = PathComparer.P(thisone, 1);
													}
													else
													{
														modifiedInclude = PathComparer.P(thisone, include.Length + 1);
													}
												}

												// Stops at the first matching prefix, so the order
												// of repeat elements decides which prefix is used.
												break;
											}
										}
									}
									finally
									{
										if (e != null)
										{
											((IDisposable)e).Dispose();
										}
									}


									// Only non-empty relative paths are kept. excludeMap is keyed
									// by the full path, while ExcludedColumnPaths holds the
									// relative form joined with PathDelimiter.
									if (!StringHelper.LJ(modifiedInclude))
									{
										excludeMap.rD(thisone, "");
										ExcludedColumnPaths.Add(global::PathHelper.G(modifiedInclude, PathDelimiter));
									}
								}

								((ParentTableWriter)(base.W)).SetParentKeyIndex(excludeMap);

								base.W.se(colList);
							}

							
							// Only the first uri is parsed. The rows it yields arrive in
							// ProcessRow during this call.
							iN(_store, _store.Jb("uri", 0));
							
							// A stored error is thrown before WriteSchema, so no schema rows are
							// written after a failure.
							if (U != null)
							{
								throw U;
							}
							
							WriteSchema(_store);
						}


						public void ProcessRow(IExecutionContext _store)
						{
							RowCounter = RowCounter + 1;
							
							// Rows past the scan depth call R() and return before touching column
							// state.
							if (RowScanDepth > 0 && RowCounter > RowScanDepth)
							{
								this.R();
								
								return;
							}

							IRequestParameters current_row = _store.Co();
							
							// The column list is rebuilt only when it is missing or the current
							// row has more columns. For example, rows with 3, 5 and then 4 columns
							// rebuild the list at the first and second rows only.
							if (ColumnNames == null || ColumnNames.Length < ((SeenSet)current_row.Cb()).T())
							{
								if (ExcludedColumnPaths != null && ExcludedColumnPaths.Ue() > 0)
								{
									var selectedColumns = new ItemList2<string>();

									var cp = StringHelper.VQ((SeenSet)current_row.Cb());

									while (cp.Zp())
									{
										String column = ((String)cp.ZQ());
										
										var sit = ExcludedColumnPaths.Up();

										try
										{
											while (sit.MoveNext())
											{
												string j = sit.Current;
                                                
												// A column is dropped when it equals an excluded
												// path or starts with it followed by "."; for
												// example, "a.b" drops "a.b" and "a.b.c" but not
												// "a.bc".
												if (column.Equals(j) || column.StartsWith(j + "."))
												{
													column = null;
													break;
												}
											}
										}
										finally
										{
											if (sit != null)
											{
												((IDisposable)sit).Dispose();
											}
										}
										
										//if not null, we're good.
										if (column != null)
										{
											selectedColumns.Add(column);
										}
									}

									ColumnNames = new string[selectedColumns.Ue()];
									ColumnPositions = new int[selectedColumns.Ue()];
									
									for (int x = 0; x < selectedColumns.Ue(); x++)
									{
										ColumnNames[x] = selectedColumns.fg(x);
										// The stored position comes from looking up the column
										// name in the row, so it stays correct after excluded
										// columns are removed.
										ColumnPositions[x] = (int)((SeenSet)current_row.Cb()).H(selectedColumns.fg(x));
									}
									
								}
								else
								{
									
									ColumnNames = new string[((SeenSet)current_row.Cb()).T()];
									ColumnPositions = new int[((SeenSet)current_row.Cb()).T()];
									
									var cp = StringHelper.VQ((SeenSet)current_row.Cb());

									while (cp.Zp())
									{
										String column = (String)cp.ZQ();
										
										var h = (int)((SeenSet)current_row.Cb()).H(column);
										
										// Without exclusions, each name goes into the slot given
										// by its own position, so ColumnPositions[h] equals h.
										ColumnNames[h] = column;
										
										ColumnPositions[h] = h;
									}
								}
							}

							for (int i = 0; i < ColumnNames.Length; i++)
							{
								// A column with more than one value is typed as string. It is
								// still passed to TypeMap.L below.
								if (current_row.YC(ColumnPositions[i]) > 1)
								{
									if (!ColumnIndexByName.ContainsKey(ColumnNames[i]))
									{
										ColumnIndexByName.rD(ColumnNames[i], i);
									}
									TypeMap.u(ColumnNames[i], "string");
								}
								
								string value = current_row.sN(ColumnPositions[i], 0);
								
								TypeMap.L(ColumnNames[i], value);
								
								
								if (RowScanDetection == false)
								{
									TypeMap.u(ColumnNames[i], "string");
								}
							}

						}
						
						/// <summary>
						/// Replaces the context's current row data with schema rows, one per
						/// column. Each row is started with CQ(true) and CD("*"), filled, and
						/// pushed with CJ(). It returns at once when no rows were seen.
						/// </summary>
						private void WriteSchema(IExecutionContext _store)
						{
							if (ColumnNames == null)
							{
								return;
							}
							
							CountingMap<string,string> reverseIndex = null;
							
							if (base.W != null)
							{
								reverseIndex = base.W.rg();
							}

							if (StringHelper.bL(_store.Ys("sorttablecolumns"), true))
							{
								
								bool	bColumnNamesUseOrdinals = StringHelper.bL(_store.Ys("sorttablecolumnsordinal"), false);
								
								// Sorting reorders ColumnNames only. The schema rows below follow
								// the new order.
								ColumnNames = StringHelper.gP(ColumnNames, bColumnNamesUseOrdinals);
							}

							
							_store.Co().Cb().Clear();
							_store.Co().Cf().Clear();
							
							var sorted = new ItemList2<string>();
							
							for (int i = 0; i < ColumnNames.Length; i++)
							{
								_store.Co().CQ(true);
								_store.Co().CD("*");
								
								bool isKey = false;
								
								String pathKey;
								
								if (base.W != null)
								{
									// pathKey is the writer's path for the column. It decides the
									// aggregate format and is the fallback xPath.
									pathKey = base.W.rp().T(ColumnNames[i]);
									
									if (base.W.rl().ContainsKey(pathKey))
									{
										_store.Jf("other:valueFormat", "aggregate");
									}
									
									// Written key columns and parent-key columns both count as
									// keys, which forces their type to string below.
									if (((ParentTableWriter)(base.W)).GetWrittenKeyNames().Contains(ColumnNames[i]))
									{
										_store.Jf("IsKey", "true");
										
										isKey = true;
									}
									else
									{
										_store.Jf("IsKey", "false");
									}
									
									if (((ParentTableWriter)(base.W)).GetParentKeyNames().Contains(ColumnNames[i]))
									{
										if (!StringHelper.LJ(ParentTableName))
										{
											_store.Jf("References", BuildReference(ParentTableName, KeyColumnName));
										}
										else
										{
											// Without ParentTableName, the parent table is the
											// column name minus the key column name's length. For
											// example, "order_id" with key "_id" gives
											// "[order].[_id]".
											_store.Jf("References", BuildReference(ColumnNames[i].Substring(0, ColumnNames[i].Length - KeyColumnName.Length), KeyColumnName));
										}
										
										isKey = true;
									}
								}
								else
								{
									pathKey = ColumnNames[i];
								}
								
								var cname = StringHelper.q((IList<string>)sorted, ColumnNames[i], true);
								
								_store.Jf("@isschema", "true");
								_store.Jf("ColumnName", cname);
								_store.Jf("TableName", _store.Ys("TableName"));
								_store.Jf("Required", "false");
								_store.Jf("IsReadOnly", "false");
								_store.Jf("Description", "This is a generated column, no description is available.");
								
								// The writer's reverse index gives the xPath when it has this
								// path. Otherwise the path key itself is used.
								if (reverseIndex != null && reverseIndex.ContainsKey(pathKey))
								{
									_store.Jf("other:xPath", reverseIndex.T(pathKey));
								}
								else
								{
									_store.Jf("other:xPath", pathKey);
								}
								
								string currentType;
								
								if (isKey)
								{
									currentType = "string";
								}
								else
								{
									currentType = TypeMap.L(ColumnNames[i]);
								}

								string colSizeVar = "NumericPrecision";
								
								// "currency" is reported as "decimal", and decimal columns get no
								// size.
								if (currentType.Equals("currency"))
								{
									currentType = "decimal";
								}
								
								if (currentType.Equals("decimal"))
								{
									colSizeVar = null;
								}
								
								_store.Jf("DataTypeName", currentType);
								
								// Strings get ColumnSize; booleans, dates and datetimes get no
								// size; any other type gets NumericPrecision. The size value comes
								// from TypeMap.I.
								if (currentType.Equals("string"))
								{
									colSizeVar = "ColumnSize";
								}
								else if (currentType.Equals("boolean") || currentType.Equals("date") || currentType.Equals("datetime"))
								{
									colSizeVar = null;
								}
								
								if (colSizeVar != null)
								{
									_store.Jf(colSizeVar, string.Concat(TypeMap.I(ColumnNames[i])));
								}
								
								_store.CJ();
							}


							// When includeresourcecolumns resolves to true, an extra read-only
							// column for the resource uri is added after the data columns.
							if (StringHelper.bL(_store.Ys("includeresourcecolumns"), false))
							{
								_store.Co().CQ(true);
								
								_store.Co().CD("*");
								
								_store.Jf("@isschema", "true");
								
								_store.Jf("ColumnName", ResourceUriColumnName);
								
								_store.Jf("TableName", _store.Ys("TableName"));
								_store.Jf("Required", "false");
								_store.Jf("IsReadOnly", "true");
								_store.Jf("Description", "The URI of the XML Resource.");
								
								_store.CJ();
							}
						}
						
						private string BuildReference(string a, string b)
						{
							String ovRetVal;
							
							// For example, ("orders", "_id") gives "[orders].[_id]".
							ovRetVal = "[" + a + "].[" + b + "]";
							
							return ovRetVal;
						}

						/// <summary>
						/// A static field shared by both operations. XmlGetOperation writes data
						/// under its lowercased form, while the schema uses it as written.
						/// </summary>
						public static string ResourceUriColumnName = "_ResourceURI";

				}

			}
