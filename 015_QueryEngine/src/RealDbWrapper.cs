/*
 * Extends an operation class with metadata read from .rsd and .rsb script files, on top of what a
 * parent operation reports. Table, view, column, procedure and parameter requests collect script
 * files from a name source, an option reader or a folder, and from embedded files. They turn
 * matching scripts into metadata rows and then add the parent's rows. When realDBMode is on and a
 * parent exists, table, view and column requests go only to the parent. Running a command first
 * resolves its script and caches it in the command's property map under "@scriptinfo", then runs
 * it through the base class or hands it to the parent. Transaction and state calls go to the
 * parent when there is one.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace QueryEngine {
	/// <summary>
	/// Provides internal schemas support for the engine.
	/// </summary>
	internal class RealDbWrapper : OperationBase, IMetadataLookup {
		
		/// <summary>
		/// Name of a connection setting read by GetInternalTables; when it is true, embedded script
		/// files are not added to the candidate list.
		/// </summary>
		private const string ExcludeEmbeddedSchemas = "ExcludeEmbeddedSchemas";
		/// <summary>
		/// Keys used for script metadata and column properties; IsHiddenKey is matched against keys
		/// in a script's other metadata, and OtherKey also serves as the "other" prefix for copied
		/// metadata keys.
		/// </summary>
		private const string IsHiddenKey = "IsHidden";
		private const string IsArrayKey = "IsArray";
		private const string AliasKey = "alias";
		private const string OtherKey = "other";
		private const string RequiredKey = "required";
		
		/// <summary>
		/// Attribute names read from each script row. Those listed in InitReservedKeys are not
		/// copied again by the generic info:* loop in FillColumns, so alias, precision, required
		/// and other values appear both under their short key and under their info: name.
		/// </summary>
		private const string ColumnNameAttr = "info:name";
		private const string ColumnTypeAttr = "info:type";
		private const string AliasAttr = "info:alias";
		private const string ScaleAttr = "info:scale";
		private const string PrecisionAttr = "info:precision";
		private const string ColSizeAttr = "info:columnsize";
		private const string IsKeyAttr = "info:iskey";
		private const string IsNullAttr = "info:isnullable";
		private const string DataTypeAttr = "info:datatype";
		private const string DescriptionAttr = "info:description";
		private const string IsReadonlyAttr = "info:isreadonly";
		private const string ReferencesAttr = "info:references";		
		private const string RequiredAttr = "info:required";		
		private const string OtherAttr = "info:other";
		
		/// <summary>
		/// Set on the entries built by GetInternalTables: the bare file name, which every consumer
		/// reads to choose .rsd or .rsb files, and the full path, which is filled only for files
		/// found in the folder on disk and null for all other sources.
		/// </summary>
		private const string RsbFileName = "rsb:filename";
		private const string RsbFileFullPath = "rsb:fullpath";
		
		/// <summary>
		/// Keys written by GetScriptInfoData into a script info entry; CreateCommandWith and
		/// CheckServerUpdate read the methods value back from that entry.
		/// </summary>
		private const string ProcNameAttr = "rsb:opname";
		private const string MethodsAttr = "rsb:methods";
		private const string PropertiesAttr = "rsb:properties";
		private const string ProcDescAttr = "rsb:description";
		
		/// <summary>
		/// Written by GetScriptInfo: the script file name later passed to base.ExecuteQuery, and
		/// the kind "rsd" or "rsb" that decides whether set: values are copied instead of running
		/// the script.
		/// </summary>
		private const string ScriptNameInfo = "info:scriptname";
		private const string ScriptTypeInfo = "info:scripttype";

		/// <summary>
		/// Static and shared by every instance; filled on first use by InitReservedKeys, which must
		/// run before IsReservedKey reads it.
		/// </summary>
		private static string[] reservedInfoKeys;
		/// <summary>
		/// Set once in the constructor and read only by GetIndexList, GetKeyList and GetColumnList,
		/// and there only when a parent exists.
		/// </summary>
		private bool realDBMode; // When true, use the real Table/SP names.
		
		/*==============================================================*/
		//  RealDbWrapper (constructor)
		/*==============================================================*/
	
		public RealDbWrapper (IConnectionContext parent, ITransaction uri) : base (parent, uri) { 
		  // The mode comes from the provider default named RealDB, not from a per-connection
		  // setting, and is compared with "TRUE" through StringHelper.mK.
		  realDBMode = StringHelper.mK(ProviderDefaults.GetPropertyValue("RealDB"), "TRUE");
		}
	
		/// <summary>
		/// Return true if the connection is active, false otherwise.
		/// </summary>
		public override bool IsActive() {
		  // With no parent the wrapper reports itself active, while GetLocks and GetProcedureList
		  // throw in that case.
		  return (parent == null) ? true : parent.IsActive();
		}	
	
		/// <summary>
		/// SetReadOnly
		/// </summary>
		public override void SetReadOnly(bool readOnly) {
		  // This and the lifecycle calls below forward to the parent and do nothing when there is
		  // none.
		  if (parent != null) parent.SetReadOnly(readOnly);
		}	
	
		/// <summary>
		/// Detach
		/// </summary>
		public override void Detach() {
		  if (parent != null) parent.Detach();
		}	

		/// <summary>
		/// Suspend
		/// </summary>
		public override void Suspend() {
		  if (parent != null) parent.Suspend();
		}	

		/// <summary>
		/// Resume
		/// </summary>
		public override void Resume() {
		  if (parent != null) parent.Resume();
		}	
		
		/// <summary>
		/// GetIsolationLevel
		/// </summary>
		public override int GetIsolationLevel() {
		  if (parent != null) return parent.GetIsolationLevel();
		  // -1 signals that there is no parent to ask for an isolation level.
		  return -1;
		}	
		
		/// <summary>
		/// SetTimeout
		/// </summary>
		public override void SetTimeout(int level) {
		  if (parent != null) parent.SetTimeout(level);
		}
		
		/// <summary>
		/// ReleaseSavepoint
		/// </summary>
		public override void ReleaseSavepoint() {
		}	

		/// <summary>
		/// Gets all the catalogs from server.
		/// </summary>
		public override CatalogInfo[] GetLocks() {
		  // Catalogs come only from the parent; scripts add none, so without a parent the call
		  // throws a ConnectionException that names "Catalog" as the invalid object.
		  if (parent != null)
		    return parent.GetLocks();
		  else
		    throw ErrorFactory.q("ConnectionException", "Invalid object name '{0}'.", new object[] { "Catalog" });
		}

		/// <summary>
		/// Gets all the Schemas from server.
		/// </summary>
		public override CatalogItem[] GetProcedureList(string strCatalog) {
		  // Like GetLocks, this list comes only from the parent, and the call throws naming
		  // "Schema" when there is none.
		  if (parent != null)
		    return parent.GetProcedureList(strCatalog);
		  else
		    throw ErrorFactory.q("ConnectionException", "Invalid object name '{0}'.", new object[] { "Schema" });
		}	
		
		/// <summary>
		/// Gets all the tables from the server.
		/// </summary>
		public override MetadataRecord[] GetIndexList(string strCatalog, string strSchema, string strName) {
		  // In real-DB mode with a parent, the parent's list is returned unchanged; otherwise
		  // script tables come first and parent tables are added after them.
		  if (realDBMode && parent != null) {
		    return parent.GetIndexList(strCatalog, strSchema, strName);
		  }
		  
		  // TableKind.TABLE keeps scripts whose methods include POST, MERGE or DELETE next to GET;
		  // GetObjects also adds parent tables whose GetTableKey value is not already taken.
		  return GetObjects(strCatalog, strSchema, strName, TableKind.TABLE);
		}

		/// <summary>
		/// Gets all the view from the server.
		/// </summary>
		public override MetadataRecord[] GetKeyList(string strCatalog, string strSchema, string strName) {
		  // View counterpart of GetIndexList; without real-DB mode, scripts whose methods are only
		  // GET (or empty) are listed as views.
		  if (realDBMode && parent != null) {
		    return parent.GetKeyList(strCatalog, strSchema, strName );
		  }

		  return GetObjects(strCatalog, strSchema, strName, TableKind.VIEW);
		}

		/// <summary>
		/// Gets all the columns from the server.
		/// </summary>
		public override ColumnDefinition[] GetColumnList(string strCatalog, string strSchema, string strName) {
		  // Without real-DB mode or a parent, columns come from .rsd scripts, and parent columns
		  // are added after them unless the single-table branch returns early.
		  if (realDBMode && parent != null) {
		    return parent.GetColumnList(strCatalog, strSchema, strName);
		  }
		  // The GenerateSchemaFiles setting decides whether the schema-file generation operation
		  // wraps the script reads below.
		  string mode = connection.ResolveConnection("GenerateSchemaFiles");
		  bool overrideMode =  connection.JX("_ignore_generateschemafiles", false);
		  // The mode becomes "Never" when StringHelper.Ev accepts it or when
		  // _ignore_generateschemafiles is set, and then the wrapping below is skipped.
		  if (StringHelper.Ev(mode) || overrideMode) mode = "Never";
		  
		  bool changeMode = false;
		  // Entering GenerateSchemaFilesOp through p() sets changeMode, so the finally block calls
		  // x() once, also when a script read throws or the single-table branch returns early.
		  if (!StringHelper.mW("Never", mode)) {
		    changeMode = true;
		    OperationBase.GenerateSchemaFilesOp.p();
		  }
		  Off<ColumnDefinition> xcols = null;
		  try {
  		      // A null table name lists every script's columns, but only when StringHelper.mO
  		      // finds "Columns" in the connection's tables setting (result above -1); otherwise
  		      // only parent columns are returned.
  		      if (strName == null && StringHelper.mO((string[])connection.GetSetting(SettingKey.tables), "Columns") > -1) {
		        xcols = new Off<ColumnDefinition>();
                // Only candidates whose file name passes StringHelper.a with ".rsd" are read; .rsb
                // procedure scripts define no table columns here.
                Off<IEntry> xtables = GetInternalTables();
                ExtensionColumnReader lookup = GetRequestFactory();
                ItemEnumerator<IEntry> e = xtables.d();
                try {
                  while (e.MoveNext()) { 
                    IEntry xtable = e.get_Current();
                    string xsrc = xtable.hA(RsbFileName);
                    if (!StringHelper.a(xsrc, ".rsd", true)) continue;
                    ExtensionColumnRow info = lookup.p(xsrc);
                    if (info != null) {
                       Off<IEntry> data = lookup.S(info);
                       if (data != null && data.S() > 0) {
                         // The other:isinternal value on data.PQ(0) can exclude a whole script;
                         // otherwise the info:name value there is the table name that FillColumns
                         // stamps on every column.
                         if (StringHelper.mg(data.PQ(0).hA("other:isinternal"), false)) continue;
                         string xname = data.PQ(0).hA("info:name");
                         FillColumns(xname, data, xcols);
                       }
                    }                
                  }
                } finally {
                  // The enumerator is disposed in finally so that a failing script read does not
                  // leave it open.
                  if (e != null) ((IDisposable)e).Dispose();
                }
		      }
		      else if (strName != null) {
		        // The lookup key is assembled from strName, "." and "rsd", so a named table
		        // resolves directly to its own script file.
		        TextBuilder name = new TextBuilder();
		        name.Ys(strName).Ys(".").Ys("rsd");
                ExtensionColumnReader lookup = GetRequestFactory();
                ExtensionColumnRow info = lookup.p(name.ToString());
                if (info != null) {
                  Off<IEntry> data = lookup.S(info);
                  if (data != null && data.S() > 0) {
                    // A visible script returns its own columns at once, without any parent
                    // columns; the outer finally still leaves GenerateSchemaFilesOp. A missing,
                    // empty or internal script falls through to the parent lookup.
                    if (!StringHelper.mg(data.PQ(0).hA("other:isinternal"), false)) {
                      Off<ColumnDefinition> tmp = new Off<ColumnDefinition>();
                      FillColumns(strName, data, tmp);
                      return tmp.p();
                    }
                  }
                }    
   	          }               
		  } finally {
		    if (changeMode) OperationBase.GenerateSchemaFilesOp.x();
		  }
		  
		  // Reached for all-column requests and for named tables without a usable script; the
		  // parent is asked with the caller's original filters.
		  ColumnDefinition[] cols = null;
		  if (parent != null) {
		     cols = parent.GetColumnList(strCatalog, strSchema, strName);
		  }
		  // Script columns come first and parent columns are added after them; with no script
		  // columns the parent array is returned as is, or an empty array when there is none.
		  if (xcols != null && xcols.S() > 0) {
		    if (cols != null && cols.Length > 0) {
		      foreach (ColumnDefinition col in cols) xcols.Add(col);
		    }
		    return xcols.p();
		  }		  
		  return cols == null ? new ColumnDefinition[0] : cols;
		}

		/// <summary>
		/// Gets all the indexes from the server.
		/// </summary>
		public override IndexSchemaRow[] GetConstraintList(string strCatalog, string strSchema, string strName) {
		  // Scripts define no indexes, so only the parent supplies them, and without a parent the
		  // result is an empty array rather than an error.
		  IndexSchemaRow[] idx;
		  if (parent != null) {
		    idx = parent.GetConstraintList(strCatalog, strSchema, strName);
		  }
		  else {
		    idx = new IndexSchemaRow[0];
		  }
		  return idx;
		}	

		/// <summary>
		/// Gets all the procedures from the server.
		/// </summary>
		public override ProcedureInfo[] GetPrivilegeList(string strCatalog, string strSchema, string strName) {
		  // Procedures come from .rsb scripts, one entry per script per schema returned by
		  // GetCurrentSchemas, and the parent's procedures are added afterwards.
		  ProcedureCollection collection = new ProcedureCollection();

          CatalogItem[] schemas = GetCurrentSchemas(strCatalog, strSchema);
		  Off<IEntry> tables = GetInternalTables();
		  ExtensionColumnReader lookup = GetRequestFactory();

          ItemEnumerator<IEntry> e = tables.d();
          try {
            while (e.MoveNext())
            {
              IEntry table = e.get_Current();
			  string tName = table.hA(RsbFileName);
		      if (!StringHelper.a(tName, ".rsb", true)) continue;
		      ExtensionColumnRow info = lookup.p(tName);
		      if (info != null) {
		        RsbScriptParser contents = lookup.H(info);
		        OperationInfo data = contents.Root.y();
		        if (data != null) {
			      // datasource schema procedure names were getting mismatched
			      string xName;
			      // When info.M equals ExtensionColumnReader.N, the name is the script title with
			      // spaces removed ("Get Orders" becomes "GetOrders"); otherwise it is the file
			      // name without extension ("Orders.rsb" becomes "Orders").
			      if (ExtensionColumnReader.N == info.M) {
				     xName = data.Title.Replace(" ", "");
				  }				
				  else {
				     xName = GetNameFromFile(tName);
				  }

			      // Hidden procedures are still listed; the IsHidden flag is passed as the fifth
			      // ProcedureInfo argument.
			      bool xAuthOnly = IsHidden(data);
				  Off<string> otherProps = new Off<string>();
				  SetKeyValue(otherProps, "Properties", data.Properties);
			    
			      // Only strName filters here; a null strName keeps every script. A non-matching
			      // script still goes through the schema loop but adds nothing.
			      bool reqMatch = true;
			      if (strName != null && !StringHelper.mK(strName, xName)) reqMatch = false;
		          // The script description is passed in the parentTable position, and null is
		          // passed when StringHelper.Ev accepts it.
		          string parentTable = StringHelper.Ev(data.Description) ? null : data.Description;		    
			      // Each schema repeats the same procedure, so three scripts and two schemas give
			      // six entries.
			      foreach(CatalogItem schema in schemas) {
			        string xSchem  = schema.M();
			        string xCat = schema.y();
			        if (reqMatch) collection.y(new ProcedureInfo(xSchem, xCat, xName, "PROCEDURE", xAuthOnly, parentTable, null));
			      }
		        }
		      }
            }
          } finally {
            if (e != null) ((IDisposable)e).Dispose();
          }
		  collection.V();
		  Off<ProcedureInfo> coll = collection.M();
          
		  // Parent procedures are added after the script ones with no duplicate check, unlike the
		  // key-based merge in GetObjects.
		  if (parent != null) {
			ProcedureInfo[] res = parent.GetPrivilegeList(strCatalog, strSchema, strName);
			if (res != null) {
			  foreach(ProcedureInfo p in res) coll.Add(p);
			}
          }		  
		  return coll.a(typeof(ProcedureInfo)) as ProcedureInfo[];
		}

		/// <summary>
		/// Gets all the parameters from the server.
		/// </summary>
		public override ProcedureParameterInfo[] GetSequenceList(string strCatalog, string strSchema, string strName) {
		  // Parameters are looked up in this order: a name accepted by SchemaUtil.S resolved
		  // through lookup.B; all scripts when strName is null; or "<strName>.rsb" otherwise.
		  // Parent parameters are added last.
		  Off<IEntry> procDataCols = null;
		  Off<ProcedureParameterInfo> coll = new Off<ProcedureParameterInfo>();
		  ExtensionColumnReader lookup = GetRequestFactory();
		  
		  // Names accepted by SchemaUtil.S are left out of GetInternalTables by IsSchemaFile, so
		  // they are reached only through this lookup.B path. A found script returns its
		  // parameters at once, without parent parameters.
		  if (SchemaUtil.S(strName)) {
		    TextBuilder name = new TextBuilder();
		    name.Ys(strName).Ys(".").Ys("rsb");
		    ExtensionColumnRow info = lookup.B(name.ToString(), ExtensionColumnReader.N);
                
            if (info != null) {
              procDataCols = lookup.S(info);
              if (procDataCols != null) {
                FillProcParameters(strCatalog, strSchema, strName, procDataCols, coll);
                return coll.a(typeof(ProcedureParameterInfo)) as ProcedureParameterInfo[];
              }
            }
		  }
		  CatalogItem[] schemas = GetCurrentSchemas(strCatalog, strSchema);
		  if (strName == null) {
		    // Listing every parameter requires "SPParameters" in the tables setting; without it
		    // both the script scan and the parent call below are skipped, and the result is an
		    // empty array.
		    if (StringHelper.mO((string[])connection.GetSetting(SettingKey.tables), "SPParameters") > -1) {
		  	  Off<IEntry> procs = GetInternalTables();
		      ItemEnumerator<IEntry> e = procs.d();
		      try {
		        while (e.MoveNext()) {
		          IEntry table = e.get_Current();
		          string tName = table.hA(RsbFileName);
		          if (!StringHelper.a(tName, ".rsb", true)) continue;
		          ExtensionColumnRow info = lookup.p(tName);
		          if (info != null) {
			        RsbScriptParser contents = lookup.H(info);
			        OperationInfo data = contents.Root.y();
			        // With no root info the title falls back to "", so such a script's parameters
			        // are named only by summary rows that FillProcParameters meets.
			        string xName = (data != null) ? data.Title : "";
			      
			        if (ExtensionColumnReader.N == info.M) {
				       xName = xName.Replace(" ", "");
				    }				
			        else {
				      xName = GetNameFromFile(tName);
				    }

				    // Hidden procedures contribute no parameters here, although GetPrivilegeList
				    // still lists them with the flag set.
				    if (data != null && IsHidden(data)) continue;
				    procDataCols = lookup.S(info);
			        if (procDataCols != null) {
			          foreach(CatalogItem schema in schemas) {
				        string xSchem  = schema.M();
				        string xCat = schema.y();
				        // schema.M() is passed in the catalog position and schema.y() in the
				        // schema position; FillProcParameters may still replace both with
				        // connection defaults.
				        FillProcParameters(xSchem, xCat, xName, procDataCols, coll);
				      }
			        }
			      }
		        }
		      } finally {
		        if (e != null) ((IDisposable)e).Dispose();
		      }
		    }
		  } 
		  else {
		    // A named procedure resolves "<strName>.rsb" through lookup.p; a found script returns
		    // only its own parameters, without parent ones.
		    TextBuilder name = new TextBuilder();
		    name.Ys(strName).Ys(".").Ys("rsb");
		    ExtensionColumnRow info = lookup.p(name.ToString());
		    if (info != null) {
		      procDataCols = lookup.S(info);
		      if (procDataCols != null) {
		        FillProcParameters(strCatalog, strSchema, strName, procDataCols, coll);
		        return coll.p();
		      }
	        }		    
		  }
		  
          // The parent is asked for all parameters only when "SPParameters" is listed, and for a
          // named procedure whenever no script answered above.
          ProcedureParameterInfo[] parms = null;
          if (parent != null) {
		    if (strName == null) {
		      if (StringHelper.mO((string[])connection.GetSetting(SettingKey.tables), "SPParameters") > -1) parms = parent.GetSequenceList(strCatalog, strSchema, strName);
		    }
		    else {
		      parms = parent.GetSequenceList(strCatalog, strSchema, strName);
		    }
		  }
		  // Merge order matches GetColumnList: script parameters first and parent parameters after
		  // them; otherwise the parent array, or an empty array.
		  if (coll != null && coll.S() > 0) {
		    if (parms != null && parms.Length > 0) {
		      foreach (ProcedureParameterInfo parm in parms) coll.Add(parm);
		    }
		    return coll.a(typeof(ProcedureParameterInfo)) as ProcedureParameterInfo[];
		  }		  
		  return parms == null ? new ProcedureParameterInfo[0] : parms;
		}

		/// <summary>
		/// openprocedure
		/// </summary>		
		public override IResultSet CreateCommandWith(DbCommandRequest cmd, ParameterList options, int timeOut) {
            // Runs a command either as a script through the base class or through the parent; .rsd
            // scripts with methods only pass their set: values and are not run here.
            ColumnCheck cmdText = cmd.M();
            IEntry script;
            string strIsEmbedded;
            bool useScript;
            AliasMap<string, Object> props;
		  
		  // Unless yAv.j accepts timeOut, ConnectionHelper.W is applied to the command text and
		  // options together with the configured maxrows value.
		  if (!yAv.j(timeOut)) ConnectionHelper.W(cmdText, options, ConfigurationLookup.v.o(SettingKey.maxrows, ColumnSchema.P));
		  
		  // GetScriptInfo caches the resolved entry on the command, so CreateTransaction and later
		  // calls on the same command reuse it without another file lookup.
		  script = GetScriptInfo(cmd);		  

          if (script != null) {
            // Write commands against a script whose methods value matches "get" through
            // StringHelper.mK are rejected before anything runs.
            CheckServerUpdate(cmdText, script);

            strIsEmbedded = script.hA(ScriptTypeInfo);
            
            useScript = true;
            // For .rsd scripts that have a methods value, each set:* entry of the script is copied
            // into the command's property map under a key that TextUtil.M derives from the text
            // after the first colon.
            if (StringHelper.mK("rsd", strIsEmbedded)) {
              string methods = script.hA(MethodsAttr);
              if (!StringHelper.Ev(methods)) {
                 try {
                   props = cmd.a();
                   
				    string[] keys = script.hh("set:*");
				    foreach (string key in keys) {
					   string sKey = key;
					   int pos = key.IndexOf(":");
					   if (pos != -1) {
						  sKey = TextUtil.M(key, pos + 1);
					   }
				       // When script.hQ(key) is above 1, all values script.sQ(key, 0..ko-1) are
				       // collected into a string array; otherwise the single script.hA(key) value
				       // is stored.
				       int ko = script.hQ(key);
				       Object val;
				       if (ko > 1) {
					     string[] arr = new string[ko];
					     for (int k = 0; k < ko; k++) arr[k] = script.sQ(key, k);
					     val = arr;
				       } else {
					     val = script.hA(key);
				       }
				       props.j(sKey, val);
                    }
				 } catch (Exception) {}
				 // useScript is cleared after the copy whether or not the copy threw, so these
				 // scripts go to the parent, or yield null when there is none.
				 useScript = false;
			   }
			}
			
			// Scripts that remain (.rsb, or .rsd without methods) run through base.ExecuteQuery
			// under the script file name stored by GetScriptInfo.
			if (useScript) {
			    ConnectionParams parameters;
			    // When ConnectionHelper.Ok holds and ConnectionHelper.OC does not, an empty
			    // ConnectionParams is passed; otherwise CommandParameterMapper builds the
			    // parameters from the command and options.
			    if (ConnectionHelper.Ok(connection, cmd) && !ConnectionHelper.OC(cmd, connection))
			      parameters = new ConnectionParams();
			    else
			      parameters = new CommandParameterMapper(connection).BuildParameters(cmd, options);
                return base.ExecuteQuery(cmd, options, timeOut, script.hA(ScriptNameInfo), parameters);
			}   
          }
          
          // Commands with no script, and .rsd scripts that only supplied properties, are passed to
          // the parent; without a parent the result is null.
          if (parent != null) return parent.CreateCommandWith(cmd, options, timeOut);
		  return null;
		}
		
		/// <summary>
		/// Commit
		/// </summary>
		public override void Commit() {
		  // Commit, Rollback and Savepoint are forwarded to the parent when there is one and do
		  // nothing otherwise.
		  if (parent != null) parent.Commit();
		}
		
		/// <summary>
		/// Rollback
		/// </summary>
		public override void Rollback() {
		  if (parent != null) parent.Rollback();
		}

		/// <summary>
		/// Savepoint
		/// </summary>
		public override void Savepoint() {
		  if (parent != null) parent.Savepoint();
		}

		/// <summary>
		/// Override default behvaior. Use real capabilities.
		/// </summary>
		public override IRecordInfo CreateTransaction(DbCommandRequest cmd) {
		  // A script whose other:ispseudotable value passes StringHelper.mg (default argument
		  // false) gets an INTERNALSCHEMA result instead of the base behaviour.
		  IEntry cmdData = GetScriptInfo(cmd);
		  if (cmdData != null) {
		    bool isPseudoTable = StringHelper.mg(cmdData.hA("other:ispseudotable"), false);
		    if (isPseudoTable) return new ValidationResult(Mode.INTERNALSCHEMA);
		  }	
		  return base.CreateTransaction(cmd);
		}

        public IResultSet LookupTable(string key) {
           // These lookups are answered only by a parent that itself implements IMetadataLookup;
           // otherwise they return null.
           return (parent is IMetadataLookup) ? ((IMetadataLookup)parent).LookupTable(key) : null;
        }	

        public IResultSet LookupView(string key) {
           return (parent is IMetadataLookup) ? ((IMetadataLookup)parent).LookupView(key) : null;
        }
		
		public ForeignKeyRow[] LookupIndexes(string catalog, string schema, string table, int type) {
           return (parent is IMetadataLookup) ? ((IMetadataLookup)parent).LookupIndexes(catalog, schema, table, type) : null;
		}
		
		// ********************************************************************
        //   Internal methods
        // ********************************************************************		
		
		private IEntry GetScriptInfo(DbCommandRequest cmd) {
		  // A result cached under "@scriptinfo" by an earlier call is returned without touching
		  // any file; otherwise the script is resolved and then cached.
		  IEntry data = null;
		  AliasMap<string, Object> props = cmd.a();
		  if (props != null && props.ContainsKey("@scriptinfo")) {
		    data = (IEntry) props.U("@scriptinfo");
		  }
		  else {
		    ColumnCheck cmdData = cmd.M();
		    int mode = cmd.C();
		    // The file is "<schema name>.rsd" when cmd.C() is 1 and cmdData.q() is false, and
		    // ".rsb" otherwise; for example, schema name "Orders" in that mode looks up
		    // "Orders.rsd".
		    string tbl = OperationBase.GetSchemaName(cmdData, mode);
		    bool rsd = (mode == 1 && !cmdData.q());
		    string srcFile = tbl + "." + ((rsd) ? "rsd" : "rsb");
            ExtensionColumnReader lookup = GetRequestFactory();
            ExtensionColumnRow info = lookup.p(srcFile);
            if (info != null) {
              // An .rsd file is flattened by GetScriptInfoData; an .rsb file gets a fresh entry
              // that holds only the name and kind added below.
              if (rsd) {
                RsbScriptParser contents = lookup.H(info);
                if (contents != null) data = GetScriptInfoData(contents);
              }
              else {
                data = ConfigurationFactory.CreateSession();
              }
              if (data != null) {
                data.sh(ScriptNameInfo, srcFile);
                data.sh(ScriptTypeInfo, (rsd) ? "rsd" : "rsb");
                // A command without a property map gets a new one attached through cmd.C(props),
                // so the cache is kept. When the file is not found nothing is cached and the
                // lookup repeats on the next call.
                if (props == null) {
                  props = new AliasMap<string, Object>();
                  cmd.C(props);
                }
                props.j("@scriptinfo", data);
              }
            }
		  }
		  return data;
		}

		private void CheckServerUpdate(ColumnCheck cmdText, IEntry data) {
		  // The check applies only when at least one of cmdText.o(), e(), rN() or B() is non-null;
		  // with all four null the command passes unchecked.
		  if (data != null && !(cmdText.o() == null && cmdText.e() == null && cmdText.rN() == null && cmdText.B() == null)) {
		    string methods = data.hA(MethodsAttr);
		    if (StringHelper.mK("get", methods)) {
		      throw ErrorFactory.q("ExecutionException", "Views cannot be updated.", new object[0]);
		    }
		  }
		}
		
		/// <summary>
		/// Each script row that is kept becomes one ColumnDefinition; ordinals start at 0 and grow
		/// only when a column is added, so skipped rows leave no gaps.
		/// </summary>
		private void FillColumns(string tableName, Off<IEntry> contents, Off<ColumnDefinition> collection) {
		  int ordinal = 0;
		  
		  bool normalize = connection.JX("Normalizeschema", false);
		  
          for(int i = 0; i < contents.S(); i++) {
            string isArray = "false";
            IEntry column = contents.PQ(i);
            bool bIsPseudoCol = false;			

			// The type is upper-cased: SUMMARY rows and unknown types are skipped, OUTPUT and DATA
			// rows become plain columns, and INPUT rows become pseudo columns.
			string type = column.hA(ColumnTypeAttr).ToUpper();
            if (type.Equals("SUMMARY")) continue;
            if (!type.Equals("OUTPUT") && !type.Equals("DATA")) {
              if (!type.Equals("INPUT")) continue;
                bIsPseudoCol = true;
            }
            string name = column.hA(ColumnNameAttr);
			// Rows whose name TextUtil.e matches with "rows@next" do not become columns.
			if (TextUtil.e(name, "rows@next")) continue;
			
			// A name ending in "#" marks an array column; the name passes through TextUtil.t with
			// length minus one, and IsArray becomes "true".
			if (name.EndsWith("#")) {
			  name = TextUtil.t(name, 0, name.Length - 1);
		      isArray = "true";
			}

            // A missing data type makes the column a "string".
            string typeName = column.hA(DataTypeAttr);
            if (StringHelper.Ev(typeName)) {
              typeName = "string";
            }
			
			string reference = column.hA(ReferencesAttr);
			bool hasReference = !StringHelper.Ev(reference);
			
			bool iskey = StringHelper.mg(column.hA(IsKeyAttr), false);
			bool isReadonly = StringHelper.mg(column.hA(IsReadonlyAttr), false);
            bool nullable = StringHelper.mg(column.hA(IsNullAttr), !iskey);
            string description = column.hA(DescriptionAttr);
            // A missing or empty description is replaced by the column name.
            if (description == null || description.Length <= 0) description = name;
            // When FilterIgnoredTypes returns null, the column is forced to string with type code
            // 16, and only the size from SchemaUtil.B is kept. Otherwise precision and scale are
            // also passed to SchemaUtil.B.
            string schemetype = FilterIgnoredTypes(typeName);
            
            int odbctype;
            int[] dataSizeInfo;
            if (schemetype == null) {
              odbctype = SchemaUtil.a(typeName);
              dataSizeInfo = SchemaUtil.B((IConnectionContext)connection, odbctype, column.hA(ColSizeAttr), null, null, iskey ? true : hasReference);
              schemetype = "string";
              odbctype = 16; // DbType.String
              dataSizeInfo[1] = 0;
              dataSizeInfo[2] = 0;
            }  
            else {
              odbctype = SchemaUtil.a(schemetype);
              dataSizeInfo = SchemaUtil.B((IConnectionContext)connection, odbctype, column.hA(ColSizeAttr), column.hA(PrecisionAttr), column.hA(ScaleAttr), iskey ? true : hasReference);
            }              
 
            // Positions 0, 1 and 2 of dataSizeInfo hold size, decimal digits and precision; the
            // forced-string branch zeroes the last two.
            int colsize = dataSizeInfo[0]; 
            int decimalDigits = dataSizeInfo[1];
            int numberPrecision = dataSizeInfo[2];
			
			// With Normalizeschema on, a column whose info:normalized value is present and not
			// accepted by StringHelper.mg (default argument true) is dropped without using an
			// ordinal.
			if (normalize) {
			  string norm = column.hA("info:normalized");
			  if (!StringHelper.Ev(norm) && !StringHelper.mg(norm, true)) {
                continue;
              }
			}
			
            // When connection.Ek() holds, column names are upper-cased after the array suffix is
            // removed.
            if (connection.Ek()) name = name.ToUpper();
            
            // Properties are built in this order: IsArray, the upper-cased type, IsPseudoColumn
            // for INPUT rows, other/alias/required under short keys, the non-reserved info:* keys,
            // every other:* key, and finally SystemDataType.
            Off<string> sProps = new Off<string>();
            SetKeyValue(sProps, IsArrayKey, isArray);
			SetKeyValue(sProps, ColumnTypeAttr, type);
			if (bIsPseudoCol) SetKeyValue(sProps, "IsPseudoColumn", "true");
			
			string other = column.hA(OtherAttr);
			if (other != null) SetKeyValue(sProps, OtherKey, other);

			string alias = column.hA(AliasAttr);
			if (alias != null) SetKeyValue(sProps, AliasKey, alias);
			
			string req = column.hA(RequiredAttr);
			if (req != null) SetKeyValue(sProps, RequiredKey, req);
			
			// Just assign the complete RSD info blindly.
			// So the columns has all tags.
			
			InitReservedKeys();
			// Non-reserved info:* keys are copied unchanged; a key with several values is rebuilt
			// in a TextBuilder with "," placed between the values.
			String[] infoKeys = column.hh("info:*");
			for(int vj = 0; vj < infoKeys.Length; vj++) 
			{
				if (IsReservedKey(infoKeys[vj])) continue;
				int len = column.hQ(infoKeys[vj]);
				String tVal;
				if (len > 1) 
				{
					TextBuilder tmp = new TextBuilder();
					for(int vi=0; vi < len; vi++) 
					{
						if (tmp.p() > 0) tmp.Ys(",");
						tmp.Ys(column.sQ(infoKeys[vj], vi));
					}
					tVal = tmp.ToString();
				} else {
					tVal = column.hA(infoKeys[vj]);
				}
				SetKeyValue(sProps, infoKeys[vj], tVal);
			}
			
			String[] otherKeys = column.hh("other:*");
			for(int vj = 0; vj < otherKeys.Length; vj++) 
			{
				SetKeyValue(sProps, otherKeys[vj], column.hA(otherKeys[vj]));
			}

			SetKeyValue(sProps, "SystemDataType", DataTableBuilder.V(odbctype));
			
			// Catalog and schema come from the connection name and database name, not from the
			// caller's filters.
			string cat = connection.GetConnectionName();
			string schem = connection.GetDatabaseName();
			
			int fitem = SchemaUtil.L(schemetype);
			
            // Only columns that are both key and read-only are flagged as primary key; other key
            // columns keep just the key flag.
            bool IsPk = (!iskey) ? false : isReadonly;			
			collection.Add(new ColumnDefinition(ordinal++, cat, schem, tableName, name, odbctype, 
			                           fitem, colsize, decimalDigits, numberPrecision, 
			                           false, IsPk, false,
			                           nullable, isReadonly, iskey, false, 
			                           description, reference, sProps));
          }
		}

		/// <summary>
		/// Candidate script files are gathered into one list keyed by file name, in source order:
		/// name source, option reader or folder, then embedded files.
		/// </summary>
		private Off<IEntry> GetInternalTables() {
		  yXI<IEntry> list = new yXI<IEntry>();

		  INameSource rsource = connection.ES();
		  if (rsource != null) {
		    // Adds entries from RSource "_system" folder.
		    Off<string> systemRSBs = rsource.GetNameList();
		    ItemEnumerator<string> se = systemRSBs.d();
		    try {
		      while (se.MoveNext()) {
		        string rsb = se.get_Current();
			    if (!IsSchemaFile(rsb)) continue;
			    IEntry file = ConfigurationFactory.CreateSession();
			    file.sh(RsbFileFullPath, null);
			    file.sh(RsbFileName, rsb);
			    list.S(rsb, file);
		      }
		    } finally {
		      if (se != null) ((IDisposable)se).Dispose();
		    }
		  }

		  // The folder on disk is used only when the connection has no option reader.
		  string sfolder = null;		  
		  // Now add RS file system entries.
		  IOptionReader rsfs = connection.EE();
		  if (rsfs != null) {
		    ItemEnumerator<string> e = rsfs.GetOptionNames().d();
		    try {
		      while (e.MoveNext()) {
		        string rsb = e.get_Current();
		        if (!IsSchemaFile(rsb)) continue;
		        IEntry file = ConfigurationFactory.CreateSession();
		        file.sh(RsbFileFullPath, null);
		        file.sh(RsbFileName, rsb);
		        list.S(rsb, file);
		      }
		    } finally {
		      if (e != null) ((IDisposable)e).Dispose();
		    }
		  }
		  else {
		    // The folder comes from connection.Ea() when connection.EG() gives a value, and from
		    // connection.Ef() otherwise.
		    string ssc = connection.EG();
		    
		    if (!StringHelper.Ev(ssc)) {
		      sfolder = StringHelper.EC(connection.Ea());
		    }
		    else {
		      sfolder = StringHelper.EC(connection.Ef());
		    }
		  }
		  
		  if (!StringHelper.Ev(sfolder)) {
			    System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(sfolder);
			    if (dir.Exists) {
			      // GetFiles lists only the top folder, not subfolders; IsSchemaFile keeps only
			      // .rsd and .rsb names.
			      System.IO.FileInfo[] files = dir.GetFiles("*.*"); 
			      foreach (System.IO.FileInfo file in files) {
				    string name = file.Name;
			        if (!IsSchemaFile(name)) continue;
			        IEntry finfo = ConfigurationFactory.CreateSession();
			        finfo.sh(RsbFileFullPath, file.FullName);
			        finfo.sh(RsbFileName, name);
			        list.S(name, finfo);
				  }
				}
		  }

		  // Embedded script files are added unless ExcludeEmbeddedSchemas is true.
		  if (!connection.JX(ExcludeEmbeddedSchemas, false)) {
		    // Get all the Embedded RSB/RSD files
		    ExtensionColumnReader proj = GetRequestFactory();
		    SchemaCatalog wsb = proj.j();
		    string[] rsbs = wsb.GetFileContents();
		    foreach (string rsb in rsbs) {
			  if (!IsSchemaFile(rsb)) continue;
		      IEntry file = ConfigurationFactory.CreateSession();
		      file.sh(RsbFileFullPath, null);
		      file.sh(RsbFileName, rsb);
		      list.S(rsb, file);
		    }
		  }

		  return list.o();
		}

        /// <summary>
        /// Returns the name without folder or extension; "Orders.rsb" gives "Orders".
        /// </summary>
        private string GetNameFromFile(string fileName) {
		  string name = null;
		  name = System.IO.Path.GetFileNameWithoutExtension(fileName);
		  return name;
		}
		
		/// <summary>
		/// Every entry of the other metadata is scanned; the last key matching IsHidden decides,
		/// and when there is none the result is false.
		/// </summary>
		private bool IsHidden(OperationInfo data) {
		  bool IsAuthOnly = false;
		  if (data.OtherMetadata != null && data.OtherMetadata.r() > 0) {
		    IValueHolder it = data.OtherMetadata.H();
		    while (it.YK()) {
		      String key = (String) it.Yg();
		      String val = (String) data.OtherMetadata.S(key);
		      if (StringHelper.mK(IsHiddenKey, key)) {
			   IsAuthOnly = StringHelper.mg(val, false);
		      }
		    }
		  }
		  return IsAuthOnly;
		}

		/// <summary>
		/// Current procedure name starts as strName; a summary row switches it, for the rows that
		/// follow, to its info:title passed through StringHelper.Sw with " " and "", so one script
		/// can yield parameters for several methods.
		/// </summary>
		private void FillProcParameters(string strCatalog, string strSchema, string strName, 
                          Off<IEntry> contents, Off<ProcedureParameterInfo> coll) { 
		  string currentMethodName = strName;
		  int ordinal = 0;
          for(int i = 0; i < contents.S(); i++) {
            IEntry column = contents.PQ(i);
            string ctype = column.hA(ColumnTypeAttr);
			if (ctype != null && TextUtil.e(ctype, "summary")) {
			  currentMethodName = StringHelper.Sw(column.hA("info:title")," ","");
			  continue;
			}
			String name = column.hA(ColumnNameAttr);
			String datatype = column.hA(DataTypeAttr);
			String desc = column.hA(DescriptionAttr);

			string arrT = "false";
            bool req = StringHelper.mg(column.hA(RequiredAttr), false);

			// Rows named "*" are skipped; a trailing "#" marks an array parameter in the same way
			// as in FillColumns.
			if (name.Equals("*")) continue;
			if (name.EndsWith("#")) {
			  name = TextUtil.t(name, 0, name.Length - 1);
		      arrT = "true";
			}

            string size = column.hA(ColSizeAttr);
            // A parameter with no column size gets "2000".
            if (size == null || size.Length <= 0) size = "2000";

			// Input rows become "IN" parameters; other rows take info:paramType, or
			// "RESULT_COLUMN" when StringHelper.Ev accepts that value.
			string paramType = (ctype == null) ? null : ctype.ToUpper();
            if (TextUtil.e(paramType, "input")) {
              paramType = "IN";
            }
            else {
              String paramOther = column.hA("info:paramType");
              paramType = (StringHelper.Ev(paramOther)) ? "RESULT_COLUMN" : paramOther;
            }
			Off<string> sProps = new Off<string>();
			SetKeyValue(sProps, IsArrayKey, arrT);
			// Rows of type output also get IsResultOutput, so they can be told apart from other
			// result columns.
			if (StringHelper.mK("output", ctype)) {
			  SetKeyValue(sProps, "IsResultOutput", "true");
			}
			
			String[] otherKeys = column.hh("other:*");
			for(int vj = 0; vj < otherKeys.Length; vj++) 
			{
				SetKeyValue(sProps, otherKeys[vj], column.hA(otherKeys[vj]));
			}

		    // Catalog and schema fall back to the connection name and database name when empty or
		    // when ConfigurationLookup.v.j returns false for the setting. Since the parameters
		    // themselves are reassigned, the fallback also holds for later rows in this call.
		    if (StringHelper.Ev(strCatalog) || !ConfigurationLookup.v.j(SettingKey.catalogs, false)) strCatalog = connection.GetConnectionName();
		    if (StringHelper.Ev(strSchema) || !ConfigurationLookup.v.j(SettingKey.schemas, false)) strSchema = connection.GetDatabaseName();
		    
			coll.Add(SchemaUtil.F(strCatalog, strSchema, currentMethodName, name, paramType, 
				req, datatype, size, null, desc, ordinal++, sProps));
          } 
		}

		/// <summary>
		/// One record is built per .rsd script per schema. Every record goes into fullList, matched
		/// or not, so a parent object whose key matches any script object, even one of the other
		/// kind, is left out.
		/// </summary>
		private MetadataRecord[] GetObjects(string strCatalog, string strSchema, string strName, 
		                            TableKind type) {
		  // Get current available schemas.
          CatalogItem[] schemas = GetCurrentSchemas(strCatalog, strSchema);
		  Off<IEntry> tables = GetInternalTables();

		  AliasMap<string, MetadataRecord> fullList = new AliasMap<string, MetadataRecord>();
		  Off<MetadataRecord> collection;
		  MetadataRecordSet vCollection = new MetadataRecordSet();
		  ExtensionColumnReader lookup = GetRequestFactory();

          ItemEnumerator<IEntry> e = tables.d();
          try {
            while (e.MoveNext())
            {
              IEntry table = e.get_Current();
              string tName = table.hA(RsbFileName);
		      if (!StringHelper.a(tName, ".rsd", true)) continue;
		      ExtensionColumnRow info = lookup.p(tName);
		      if (info != null) {
		        RsbScriptParser contents = lookup.H(info);
		        OperationInfo data = contents.Root.y();
		        if (data != null) {
		          // datasource schema table names were getting mismatched
		      	  string xName;
		          if (ExtensionColumnReader.N == info.M) {
		            xName = data.Title.Replace(" ", "");
		          }
		          else {
                    xName = GetNameFromFile(tName);
		          }
                
                  bool xAuthOnly = false;
                  Off<string> otherProps = new Off<string>();
		          if (data.OtherMetadata != null && data.OtherMetadata.r() > 0) {
		            // A script whose other metadata has an isinternal key is skipped whatever the
		            // value.
		            if (data.OtherMetadata.ContainsKey("isinternal")) continue;
		            IValueHolder it = data.OtherMetadata.H();
		            while (it.YK()) {
		              String key = (String) it.Yg();
		              String val = (String) data.OtherMetadata.S(key);
		              if (StringHelper.mK(IsHiddenKey, key)) {
		                xAuthOnly = StringHelper.mg(val, false);
		              }
		              // Every other-metadata pair is stored on the record as "other:<key>".
		              SetKeyValue(otherProps, OtherKey + ":" + key, val);
		            }
		          }

                  // GetTableKind throws for an invalid methods list, and that aborts the whole
                  // listing, not just this script.
                  TableKind xType = GetTableKind(data.Methods);
			      bool reqMatch = xType == type;
			      if (strName != null && !StringHelper.mK(strName, xName)) reqMatch = false;
		          // Script properties become the remark, or null; the description becomes the
		          // comment, or "".
		          string remark = StringHelper.Ev(data.Properties) ? null : data.Properties;
		          string comment = StringHelper.Ev(data.Description) ? "" : data.Description;

		          foreach(CatalogItem schema in schemas) {
			        string xSchem  = schema.M();
			        string xCat = schema.y();
			        String xType2 = (xType == TableKind.TABLE) ? "TABLE" : "VIEW";
			        MetadataRecord pos = new MetadataRecord(xSchem, xCat, xName, xType2, remark, comment, xAuthOnly, otherProps);
			        fullList.j(GetTableKey(pos), pos);
			        if (reqMatch) vCollection.y(pos);
			      }
		        }
		      }
            }
          } finally {
            if (e != null) ((IDisposable)e).Dispose();
          }
		  vCollection.V();
		  collection = vCollection.M();

	      // Parent objects are added only when their key is unseen; each added one is recorded
	      // too, so duplicates within the parent's list are dropped.
	      if (parent != null) {
	        // Add from real Connection also.
	        MetadataRecord[] res;
	        if (type == TableKind.VIEW)
	          res = parent.GetKeyList(strCatalog, strSchema, strName);
	        else
	          res = parent.GetIndexList(strCatalog, strSchema, strName);
	          
	        if (res != null) {
			  foreach(MetadataRecord p in res) {
				if (!fullList.ContainsKey(GetTableKey(p))) {
				   collection.Add(p);
				   fullList.j(GetTableKey(p), p);
				}
			  }
	        }
	      }
	      
		  return collection.a(typeof(MetadataRecord)) as MetadataRecord[];
		}
	
        /// <summary>
        /// Joins tbl.W() and tbl.F(), each followed by a dot unless StringHelper.Ev accepts it,
        /// with the InternalTableName property or tbl.S(), and lower-cases the result so that keys
        /// differing only in case collide.
        /// </summary>
        private static String GetTableKey(MetadataRecord tbl) {
          TextBuilder sb = new TextBuilder();
          if (!StringHelper.Ev(tbl.W())) sb.Ys(tbl.W() + ".");
          if (!StringHelper.Ev(tbl.F())) sb.Ys(tbl.F() + ".");
          string refName = tbl.vh("InternalTableName");
          if (refName == null) refName = tbl.S();
          sb.Ys(refName);
          String key = sb.ToString().ToLower();
          return key;
	    }
		
		/// <summary>
		/// An empty or null list means a view. A comma list must contain GET, otherwise it throws,
		/// and becomes a table if POST, MERGE or DELETE appears. A single method must be GET (view)
		/// or it throws; for example "GET,POST" gives TABLE and "POST" throws.
		/// </summary>
		private static TableKind GetTableKind(string methods) {
		  if (methods == null || methods == "") {
		   	return TableKind.VIEW;
		  }
		  if (methods.Contains(",")) {
		    bool  gExists = false;
		    bool  gdExists = false;
		    bool  pExists = false;
		    bool  mgExists = false;
		    bool  rExists = false;
		    foreach(string m in StringHelper.SJ(methods, true, ", ")) {
              if (TextUtil.e(m, "GET")) {
                 gExists = true;
              }
              else if (TextUtil.e(m, "GETDELETED")) {
                 gdExists = true;
              }
              else if (TextUtil.e(m, "POST")) {
                 pExists = true;
              }
              else if (TextUtil.e(m, "MERGE")) {
                 mgExists = true;
              }
              else if (TextUtil.e(m, "DELETE")) {
                 rExists = true;
              }
			}
			if (!gExists) {
			  throw ErrorFactory.q("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
			}            
        	bool db = pExists || mgExists || rExists;
			return (db) ? TableKind.TABLE : TableKind.VIEW;
		  }
		  else {
		    if (TextUtil.e(methods, "GET"))
		       return TableKind.VIEW;
		    throw ErrorFactory.q("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
		  }
		}
		
	    /// <summary>
	    /// Linear scan of the reserved names through StringHelper.mK; InitReservedKeys must have
	    /// run first.
	    /// </summary>
	    private static bool IsReservedKey(string colAttr) {
          for(int i = 0; i < reservedInfoKeys.Length; i++) {
            if (StringHelper.mK(reservedInfoKeys[i], colAttr)) return true;
          }            
          return false;
        }
        
        /// <summary>
        /// Fills the array only when it is still null, so later calls keep the first array.
        /// </summary>
        private static void InitReservedKeys() {
          if (reservedInfoKeys == null) {
            reservedInfoKeys = new string[] { ColumnTypeAttr, ColumnNameAttr, DataTypeAttr, IsKeyAttr, IsReadonlyAttr, 
            IsNullAttr, DescriptionAttr, ColSizeAttr , ScaleAttr, ReferencesAttr };
          }
        }

		/// <summary>
		/// Script-level name, methods, properties and description go under rsb: keys, and other
		/// metadata goes under "other:&lt;key&gt;".
		/// </summary>
		private static IEntry GetScriptInfoData(RsbScriptParser contents) {
		  IEntry data = ConfigurationFactory.CreateSession();

		  OperationInfo cols = contents.Root.y();
		  if (cols != null) {
			  data.sh(ProcNameAttr, cols.OperationName);
			  data.sh(MethodsAttr, cols.Methods);
			  data.sh(PropertiesAttr, cols.Properties);
			  data.sh(ProcDescAttr, cols.Description);

			  if (cols.OtherMetadata != null && cols.OtherMetadata.r() > 0) {
				IValueHolder it = cols.OtherMetadata.H();
				while (it.YK()) {
					String key = (String) it.Yg();
					data.sh(OtherKey + ":" + key, (String) cols.OtherMetadata.S(key));
				}
			  }
		  }
		  // Each COO element directly under a RootElement child becomes "set:<attr>" holding its
		  // value. The attr name must not be rejected by StringHelper.Ev, while the value only
		  // needs to be non-null.
		  if (contents.RootNode != null) {
            for(int i = 0; i < contents.RootNode.GetChildCount(); i++) {
              NavigatorNode root = contents.RootNode.GetChildAt(i);
			  if (root != null && root.UserData is RootElement) {
			    for(int j = 0; j < root.GetChildCount(); j++) {
				  NavigatorNode el = root.GetChildAt(j);
			      if (el != null && el.UserData is COO) {
			        String varname = null, varvalue = null;
			    	foreach (Object av in el.Attributes) {
				      if (av is QualifiedAttribute) {
				        QualifiedAttribute a = (QualifiedAttribute) av;
	    				if (StringHelper.mK("attr", a.GetLocalName()))
	    				  varname = a.GetValue();
				        else if (StringHelper.mK("value", a.GetLocalName()))
				          varvalue = a.GetValue();
				       }
				    }
				    if (!StringHelper.Ev(varname) && (varvalue != null)) {
					  data.sh("set:" + varname, varvalue);
					}
			      }
			    }
			  }
            }
		  }
		  return data;
	    }
	    
	    /// <summary>
	    /// Only .rsd and .rsb names count, and names accepted by SchemaUtil.S are excluded from the
	    /// listing.
	    /// </summary>
	    private static bool IsSchemaFile(string fileName) {
	      if (!StringHelper.a(fileName, ".rsd", true) && !StringHelper.a(fileName, ".rsb", true)) return false;
	      if (SchemaUtil.S(fileName)) return false;
	      return true;
	    }
	    
	    /// <summary>
	    /// Builds the catalog and schema pairs that every script object is reported under; which
	    /// branch applies depends on whether connection.M accepts the catalogs and schemas
	    /// settings.
	    /// </summary>
	    private CatalogItem[] GetCurrentSchemas(string strCatalog, string strSchema) {
		  Off<CatalogItem> list = new Off<CatalogItem>();
          
  		  string cat = connection.GetConnectionName();		  // first catalog
		  string schem = connection.GetDatabaseName();		  // first schema
		  CatalogInfo[] actualCats;
		  
		  if (connection.M(SettingKey.catalogs) && connection.M(SettingKey.schemas)) {
		    actualCats = connection.i();
		    // When connection.i() returns null, the loop still runs once with a null catalog:
		    // schemas come from connection.W(null) and no catalog filter applies.
		    int catsLength = (actualCats == null) ? 1 : actualCats.Length;
		    for(int ci = 0; ci < catsLength; ci++) {
			  string currCat = null;
			  if (actualCats != null) {
			    currCat = actualCats[ci].k();
		        if (strCatalog != null && !StringHelper.mK(strCatalog, currCat)) continue;
			  }
              CatalogItem[] schs = connection.W(currCat);
			  int schLength = 0;
			  while (schs != null && schLength < schs.Length) {
				CatalogItem sch = schs[schLength];
				if (strSchema != null && !StringHelper.mK(strSchema, sch.y())) {
				  schLength++;
                  continue;
				}
				// Items with a null M() are rebuilt through CatalogItem.n with the current
				// catalog.
				if (sch.M() == null) sch = CatalogItem.n(sch, currCat, sch.y());
				list.Add(sch);
				schLength++;
			  }
		    }
		  }
		  else if (connection.M(SettingKey.catalogs)) {
		    // Catalogs only: one item per matching catalog, paired with the database name.
		    actualCats = connection.i();
		    if (actualCats != null && actualCats.Length > 0) {
		      // One schema for each catalog is what client wants..
		      foreach(CatalogInfo info in actualCats) {
			    if (strCatalog == null || StringHelper.mK(strCatalog, info.k())) {
			      // The schema filter compares against the database name, so a mismatch drops
			      // every catalog.
			      if (strSchema != null && !StringHelper.mK(strSchema, schem)) continue;
				  list.Add(new CatalogItem(info.k(), schem, null));
			    }
		      }
		    }
		  }
		  else if (connection.M(SettingKey.schemas)) { 
		    // Schemas only: the schemas of the connection-name catalog.
		    CatalogItem[] schs = connection.W(cat);
		    int schLength = 0;
			while (schs != null && schLength < schs.Length) {
				CatalogItem sch = schs[schLength];
				// The catalog filter compares the connection name, so a mismatch skips every
				// schema and the list stays empty.
				if (strCatalog != null && !StringHelper.mK(strCatalog, cat)) {
				  schLength++;
				  continue;
				}
				if (sch.M() == null) sch = CatalogItem.n(sch, cat, sch.y());
				if (strSchema != null && !StringHelper.mK(strSchema, sch.y())) {
				  schLength++;
				  continue;
				}
				list.Add(sch);
				schLength++;
			} 
		  }
		  else {
		    // Neither setting: one pair of connection name and database name when both filters
		    // match, otherwise an empty list, in which case callers list no script objects at all.
		    if ((strCatalog == null || StringHelper.mK(strCatalog, cat)) 
		         && (strSchema == null || StringHelper.mK(strSchema, schem))) {
		      list.Add(new CatalogItem(cat, schem, null));
		    }
		  }
          return list.p();
	    }
    } // end of class    
} // end of namespace
