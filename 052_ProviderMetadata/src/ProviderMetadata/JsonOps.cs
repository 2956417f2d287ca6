/*
 * Prepares and runs JSON data retrieval for a connector action. Initialize takes the connection,
 * query, parameters and request schema from the action context. Static helpers check and rewrite
 * repeat-element JSONPaths and derive a root table name from a URI. ExecuteRelational and
 * ExecuteJsonRows turn each column's xPath into mapping entries on the request properties. They
 * then either pass everything to the action in one sY call or build a reader, register it in the
 * state store and pull a first batch through FetchWithState. Initialize must run first, because
 * the Execute methods and FetchWithState use the fields it sets.
 */
namespace ProviderMetadata {
 internal class JsonOps {
  /// <summary>
  /// Default that Initialize may replace with the schema's uriseparator value.
  /// </summary>
  protected internal string uriSeparator = ",";
  protected internal char wildcardChar = '*';
  protected internal IPagingContext query;
  protected internal ParameterSet parameters;
  protected internal RowList paths = new RowList();
  protected internal ActionContext context = null;
  protected internal HttpRequest schema = null;
  protected internal DataReader reader;
  protected internal ConnectionBase connection = null;
  /// <summary>
  /// Chooses the dispatch at the end of both Execute methods. When true, props and the handler go
  /// to action.sY and a PagingHelper is prepared. When false, a reader is created and a first batch
  /// is fetched at once.
  /// </summary>
  protected internal bool paged = false;
  protected internal PagingHelper resultWriter;
  /// <summary>
  /// Must run before any Execute or fetch method, since connection, query and schema start as null
  /// or unset and are only filled here.
  /// </summary>
  protected internal void Initialize( ActionContext action)
  {
   context = action;
   connection = (ConnectionBase)action.uF("connection");
   this.query = (IPagingContext)action.uF("query");
   parameters = (ParameterSet)action.uF("parameters");
   schema = action.gv();
   // schema is read just before this call and the next, and uriSeparator is read from it only
   // afterwards, so the value seen is the one left after both calls.
   StringUtil.Tn( action.gs(),schema,false);
   JsonConfigurator.ApplyConnectionSettings( action,schema);
   uriSeparator = StringUtil.fd( schema.uu("uriseparator"), uriSeparator);
  }
  public JsonOps()
  {
  }
  /// <summary>
  /// Shared table reference, so DropErrorTable and WriteErrorInfo always act on the same table.
  /// </summary>
  protected internal static ErrorTableRef ErrorInfo = new ErrorTableRef("ErrorInfo");
  protected internal static void ValidateRepeatPaths( ParamList<string> repeatPaths, string dataModel)
  {
   ValidateNestedPaths( repeatPaths.D(typeof(string)), dataModel);
  }
  /// <summary>
  /// Checks only when the data model is DOCUMENT (case-insensitive) and there are at least two
  /// paths, and throws when one path is a textual prefix of its neighbour. Example: ["$.a",
  /// "$.a.b"] throws because the longer path starts with "$.a". ["$.a.b", "$.a"] throws the same
  /// way in the other direction. ["$.x", "$.y"] have equal lengths, so no check is made.
  /// </summary>
  protected internal static void ValidateNestedPaths( string[] jsonPaths, string dataModel)
  {
   string previous;
   int index, previousLength, currentLength;
   bool cond = dataModel.ToUpper().Equals("DOCUMENT") && jsonPaths.Length > 1;
   if (!cond) {
   } else {
   previous = "";
     // previous moves forward only when the current path is shorter. After a longer or
     // equal-length path, the next path is still compared with the older, shorter one.
     for ( index = 0; index < jsonPaths.Length; index++) {
      cond = !(index == 0);
      if (!cond) {
       previous = jsonPaths[index];
       continue;
      }
      previousLength = previous.Length;
      currentLength = jsonPaths[index].Length;
      cond = previousLength == currentLength;
      if (!cond) {
       cond = previousLength >= currentLength;
       if (!cond) {
        cond = !jsonPaths[index].StartsWith( previous);
        if (!cond) {
         throw new ConnectorException("JSONProviderOpsCore", "Nested JSONPaths cannot be specified when using the Document Data Model.");
        }
       } else {
        cond = !previous.StartsWith( jsonPaths[index]);
        if (!cond) {
         throw new ConnectorException("JSONProviderOpsCore", "Nested JSONPaths cannot be specified when using the Document Data Model.");
        }
        previous = jsonPaths[index];
       }
      }
     }
   }
  }
  /// <summary>
  /// Returns the metadatadiscoveryuri setting. It is replaced by entry 0 of "uri" when
  /// StringUtil.Jf accepts the setting and props.ug("uri") is above zero.
  /// </summary>
  protected internal static string GetMetadataUri(HttpRequest props)
  {
   string uri = props.uu( "metadatadiscoveryuri");
   string result;
   bool cond = !StringUtil.Jf( uri) || !(props.ug( "uri") > 0);
   if (!cond) {
    uri = props.Oq("uri", 0);
   }
   result = uri;
   return result;
  }
  /// <summary>
  /// An empty-looking uri argument is replaced via GetMetadataUri. A table name is derived from the
  /// URI only when the roottablename setting fails its check and the uri is a non-http(s) path. The
  /// result always passes through StringUtil.fd with "JSONData".
  /// </summary>
  protected internal static string GetRootTableName( HttpRequest props, string uri)
  {
   string tableName;
   string[] segments;
   string fileName;
   int dot;
   string result;
   bool cond = !StringUtil.Jf( uri);
   if (!cond) {
    uri = GetMetadataUri( props);
   }
   tableName = props.uu( "roottablename");
   cond = StringUtil.Jf( uri) || uri.ToLower().StartsWith("http://") || uri.ToLower().StartsWith("https://") || !StringUtil.Jf( tableName);
   if (!cond) {
    // Backslashes become forward slashes first, so Windows-style and URL-style paths give the same
    // last element of the array StringUtil.ku returns.
    segments = StringUtil.ku( uri.Replace( "\\", "/"), '/');
    cond = segments.Length <= 0;
    if (!cond) {
     fileName = segments[segments.Length - 1];
     // The file name is cut at its last dot, so only the final extension is dropped. A name with
     // no dot is used whole.
     dot = fileName.LastIndexOf( '.');
     cond = dot < 0;
     if (!cond) {
      tableName = PathUtil.J( fileName, 0, dot);
     } else {
      tableName = fileName;
     }
    }
   }
   result = StringUtil.fd( tableName, "JSONData");
   return result;
  }
  /// <summary>
  /// Rewrites the "repeatelement" entries so that, for a vertical table, the path ending in
  /// parentElement gets verticalElement appended. It returns that matched parent path, or "" when
  /// nothing matched. Existing repeatelement entries take priority. The semicolon-separated
  /// jsonPath is used only when there are none.
  /// </summary>
  protected internal static string ResolveRepeatPath( HttpRequest props, string jsonPath, string tableName, string parentElement, string verticalElement, string dataModel)
  {
   string parentPath = "";
   bool relational = dataModel.ToUpper().Equals("RELATIONAL");
   bool vertical = !StringUtil.Jf( verticalElement);
   bool isRoot = false;
   int count;
   ParamList<string> resolved;
   int i;
   string path, element;
   string[] jsonPaths;
   string verticalPath;
   int index;
   string entry;
   string[] parts;
   int j;
   string result;
   bool cond = !vertical;
   if (!cond) {
    // isRoot, from PathUtil.o on parentElement and tableName, lets the bare "$." path count as the
    // parent.
    isRoot = PathUtil.o( parentElement, tableName);
   }
   count = props.ug( "repeatelement");
   cond = count <= 0;
   if (!cond) {
    resolved = new ParamList<string>();
    for ( i = 0; i < count; i++) {
     // IndexOf(";") <= 0 means a semicolon at position 0 does not trigger splitting. Such an entry
     // goes down the single-element branch.
     cond = StringUtil.fd( props.Oq("repeatelement", i), "").IndexOf( ";") <= 0;
     if (!cond) {
      parts = StringUtil.aV( props.Oq("repeatelement", i), true, ";");
      for ( j = 0; j < parts.Length; j++) {
       path = parts[j];
       cond = !vertical;
       if (!cond) {
        // A path matches when it ends with "."+parentElement or "/"+parentElement, or is "$." for
        // the root. With parentElement "items" and verticalElement "tags", "$.store.items" becomes
        // "$.store.items.tags" and "$." becomes "$.tags". Non-matching paths are not added in the
        // vertical case.
        cond = !path.EndsWith( "." + parentElement) && !path.EndsWith( "/" + parentElement) && (!isRoot || !path.Equals( "$."));
        if (!cond) {
         parentPath = path;
         resolved.Add( path + (!path.EndsWith(".") && !path.EndsWith("/") ? "." : "") + verticalElement);
        }
       } else {
        resolved.Add( path);
       }
      }
     } else {
      element = props.Oq("repeatelement", i);
      cond = !vertical;
      if (!cond) {
       cond = !element.EndsWith( "." + parentElement) && !element.EndsWith( "/" + parentElement) && (!isRoot || !element.Equals( "$."));
       if (!cond) {
        parentPath = element;
        resolved.Add( element + (!element.EndsWith(".") && !element.EndsWith("/") ? "." : "") + verticalElement);
       }
      } else {
       resolved.Add( element);
      }
     }
    }
    // Validation runs on the rewritten list, so the appended vertical segment is included in the
    // nesting check.
    ValidateRepeatPaths( resolved, dataModel);
    // Existing entries are cleared before rewriting, so the list shrinks when vertical filtering
    // dropped paths.
    props.gp( "repeatelement");
    for ( i = 0; i < resolved.Ym(); i++) {
     props.su( "repeatelement", resolved.ds( i), i);
    }
    resolved.Clear();
   } else {
    cond = StringUtil.Jf( jsonPath);
    if (!cond) {
     jsonPaths = StringUtil.aV( jsonPath, true, ";");
     ValidateNestedPaths( jsonPaths, dataModel);
     verticalPath = "";
     cond = !vertical;
     if (!cond) {
      for ( j = 0; j < jsonPaths.Length; j++) {
       path = jsonPaths[j];
       // Only the first matching path sets parentPath and verticalPath.
       cond = !path.EndsWith( "." + parentElement) && !path.EndsWith( "/" + parentElement) && (!isRoot || !path.Equals( "$."));
       if (!cond) {
        parentPath = path;
        verticalPath = path + (!path.EndsWith(".") && !path.EndsWith("/") ? "." : "") + verticalElement;
        break;
       }
      }
     }
     index = 0;
     for ( j = 0; j < jsonPaths.Length; j++) {
      path = jsonPaths[j];
      entry = path;
      cond = !vertical;
      if (!cond) {
       cond = !path.Equals( parentPath);
       if (!cond) {
        entry = entry + (!path.EndsWith(".") && !path.EndsWith("/") ? "." : "") + verticalElement;
       } else {
        // Other paths survive only outside the RELATIONAL model and only if they lie under
        // verticalPath. In the RELATIONAL model, just the parent path is written.
        cond = !relational && entry.StartsWith( verticalPath);
        if (!cond) {
         entry = null;
        }
       }
      }
      cond = entry == null;
      if (!cond) {
       props.su( "repeatelement", entry, index);
       index++;
      }
     }
     // Throws when a vertical element was given but no entry was written, for example when no path
     // ends with parentElement under RELATIONAL.
     cond = index != 0 || StringUtil.Jf( verticalElement);
     if (!cond) {
      throw new ConnectorException("JSONGet", "Invalid vertical table specified for the provided JSONPaths.  The vertical table must start with the last element in the JSONPath.");
     }
    }
   }
   result = parentPath;
   return result;
  }
  /// <summary>
  /// Column paths come from either an Operation or an HttpRequest[] of column definitions; any
  /// other schemaObject throws. Each resolved path is recorded in the delimited, aggregate or
  /// element-map key family chosen by the column's valueformat.
  /// </summary>
  public void ExecuteRelational( ActionContext action, object schemaObject, HttpRequest props, ISchemaHandler handler)
  {
   Operation operation = null;
   HttpRequest[] columns = null;
   int i;
   string repeatElement, rootPath;
   bool addSlash;
   string subRepeat;
   int columnCount, col;
   string xPath;
   int open, close;
   string index, columnName;
   int braceOpen, braceClose;
   string key, prefix, valueFormat;
   int pageSize;
   StateStore store;
   StateEntry entry;
   bool cond = !(schemaObject is Operation);
   if (!cond) {
    operation = (Operation)schemaObject;
   } else {
    cond = !(schemaObject is HttpRequest[]);
    if (!cond) {
     columns = (HttpRequest[])schemaObject;
    } else {
     throw new ConnectorException("JSONProviderOps","Invalid Schema Object Specified.");
    }
   }
     for ( i = 0; i < props.ug( "RepeatElement"); i++) {
    repeatElement = StringUtil.fd( props.Oq("RepeatElement",i), "");
    cond = StringUtil.Jf( repeatElement);
    if (!cond) {
     props.su( "repeatelement", repeatElement, i);
    }
   }
   // The first RepeatElement is the root that relative column paths are joined to. addSlash adds a
   // "/" only when the root does not already end in one.
   rootPath = StringUtil.fd( props.Oq("RepeatElement", 0), "");
   addSlash = false;
   cond = rootPath.EndsWith("/");
   if (!cond) {
    addSlash = true;
   }
     for ( i = 0; i < props.ug( "SubRepeatElement"); i++) {
    subRepeat = StringUtil.fd( props.Oq("SubRepeatElement",i), "");
    cond = StringUtil.Jf( subRepeat);
    if (!cond) {
     // A trailing "/" is removed, and each sub-repeat is stored under subrepeatelement# with a
     // 1-based suffix.
     cond = !(subRepeat.LastIndexOf( "/") == subRepeat.Length - 1);
     if (!cond) {
      subRepeat = PathUtil.J( subRepeat, 0, subRepeat.Length - 1);
     }
    }
    props.OL("subrepeatelement#" + (i + 1), subRepeat);
   }
   columnCount = 0;
   cond = operation == null;
   if (!cond) {
    columnCount = operation.y();
   } else {
    columnCount = columns.Length;
   }
     for ( col = 0; col < columnCount; col++) {
    xPath = operation != null ? StringUtil.fd( operation.sO( col, "other:xPath"), "") : StringUtil.fd( columns[col].uu("other:xPath"), "");
    // Index handling runs when indexxpathnodes fails StringUtil.Jf or StringUtil.fG accepts it
    // with true as the second argument.
    cond = !StringUtil.Jf( props.uu( "indexxpathnodes")) && !StringUtil.fG( props.uu( "indexxpathnodes"), true);
    if (!cond) {
     open = xPath.IndexOf( '[');
     close = xPath.IndexOf(']');
     // A bracket after position 0 sets indexparentnodes when its content passes StringUtil.fm or
     // is "i". A path that itself begins with '[' can turn addSlash off. That change is not reset,
     // so it also affects every later column.
     cond = open <= 0 || !(open < close);
     if (!cond) {
      index = PathUtil.J( xPath, open + 1, close);
      cond = !StringUtil.fm( index) && !index.ToLower().Equals("i");
      if (!cond) {
       props.OL("indexparentnodes", "TRUE");
      }
     } else {
      cond = open != 0 || xPath.Length <= 2 || !StringUtil.PQ(PathUtil.J(xPath, 1, 2));
      if (!cond) {
       addSlash = false;
      }
     }
    }
    columnName = "";
    cond = operation == null;
    if (!cond) {
     columnName = operation.T( col);
    } else {
     columnName = columns[col].uu( "columnname");
     cond = !(columnName == null);
     if (!cond) {
      columnName = columns[col].uu( "info:name");
     }
    }
    cond = xPath.Length <= 0;
    if (!cond) {
     braceOpen = xPath.IndexOf( '{');
     braceClose = xPath.IndexOf( '}');
     // Only a path that begins with "{key}" uses a prefix from props. If prefix is "/root",
     // "{base}" for column "name" gives "/root/name". When the prefix fails its check, the xPath
     // stays as written.
     cond = braceOpen != 0 || !(braceOpen < braceClose);
     if (!cond) {
      key = PathUtil.J( xPath, braceOpen + 1, braceClose);
      prefix = props.uu( key);
      cond = StringUtil.Jf( prefix);
      if (!cond) {
       cond = braceClose == xPath.Length - 1;
       if (!cond) {
        xPath = prefix + PathUtil.B( xPath, braceClose + 1);
       } else {
        xPath = prefix;
        cond = xPath.EndsWith("/");
        if (!cond) {
         xPath += "/";
        }
        xPath += columnName;
       }
      }
     } else {
      // Paths not starting with "/" are relative. With root "/json/items" and addSlash set, "id"
      // becomes "/json/items/id".
      cond = xPath.StartsWith("/");
      if (!cond) {
       xPath = rootPath + ( addSlash ? "/" : "") + xPath;
      }
     }
    } else {
     // An empty xPath falls back to the column name under the root path.
     xPath = rootPath + ( addSlash ? "/" : "") + columnName;
    }
    valueFormat = "";
    cond = operation == null;
    if (!cond) {
     valueFormat = StringUtil.fd( operation.sO( col, "other:valueformat"), "").ToLower();
    } else {
     valueFormat = StringUtil.fd( columns[col].uu( "other:valueformat"), "").ToLower();
    }
    cond = !valueFormat.Equals("delimited");
    if (!cond) {
     props.OL("delimitedpath#", xPath);
     props.OL("delimitedname#", columnName);
    } else {
     cond = !valueFormat.Equals("aggregate");
     if (!cond) {
      props.OL("aggregatepath#", xPath);
      props.OL("aggregatename#", columnName);
     } else {
      props.OL("elementmappath#", xPath);
      props.OL("elementmapname#", columnName);
     }
    }
   }
   // Metadata is merged only for an Operation. A PagingHelper is created once and reused by later
   // calls on this instance.
   cond = operation == null;
   if (!cond) {
    MetadataMerger.f( this.query, operation, props);
    cond = !paged;
    if (!cond) {
     cond = !(resultWriter == null);
     if (!cond) {
      resultWriter = new PagingHelper( props,this.query);
     }
     resultWriter.ApplyInput( props,action);
    }
   }
   cond = !paged;
   if (!cond) {
    action.sY( new JsonPushProcessor(), props, handler);
   } else {
    // The reader's gH value is set to five pages. pageSize comes from StringUtil.fc with the
    // pagesize setting and 1000.
    pageSize = StringUtil.fc( props.uu("pagesize"), 1000);
    reader = action.Hx( new JsonPushProcessor(), props);
    reader.gO( 1);
    reader.gj( connection.WE( "timeout", 60));
    reader.gH( pageSize * 5);
    store = (StateStore)action.uF("statestore");
    entry = new StateEntry();
    entry.j = reader;
    // The reader is registered under the iteratorid before fetching, so a failure in
    // FetchWithState can remove it again.
    store.Nr( props.uu("iteratorid"), entry);
    this.FetchWithState( props, pageSize, store);
   }
  }
  public void ExecuteJson( ActionContext action, object schemaObject, HttpRequest props, ISchemaHandler handler)
  {
   ExecuteJsonRows( action,null,schemaObject,props,handler);
  }
  /// <summary>
  /// extraColumns may be null. ExecuteJson passes null, and then only the schema's own columns are
  /// mapped.
  /// </summary>
  public void ExecuteJsonRows( ActionContext action, IndexedList<string> extraColumns, object schemaObject, HttpRequest props, ISchemaHandler handler)
  {
   // jsonRows holds only when jsonformat equals JSONROWS, ignoring case. "JSON" is the value
   // passed to StringUtil.fd alongside it.
   bool jsonRows = StringUtil.fd( props.uu( "jsonformat"), "JSON").ToUpper().Equals("JSONROWS");
   Operation operation = null;
   HttpRequest[] columns = null;
   int i;
   string repeatElement, rootPath;
   bool addSlash;
   int columnCount;
   KeyedMap<string, string> mappings;
   int col;
   string xPath;
   bool pushName;
   string columnName;
   bool isCurrency;
   string typeName;
   int typeCode, braceOpen, braceClose;
   string key, prefix, extraColumn, nestedPath;
   string[] parts;
   PathEnumerator keys;
   string name;
   RowSink sink;
   int pageSize;
   StateStore store;
   StateEntry entry;
   JsonPendingOperation pending;
   bool cond = !(schemaObject is Operation);
   if (!cond) {
    operation = (Operation)schemaObject;
   } else {
    cond = !(schemaObject is HttpRequest[]);
    if (!cond) {
     columns = (HttpRequest[])schemaObject;
    } else {
     throw new ConnectorException("JSONProviderOps","Invalid Schema Object Specified.");
    }
   }
     for ( i = 0; i < props.ug( "RepeatElement"); i++) {
    repeatElement = StringUtil.fd( props.Oq("RepeatElement",i), "");
    cond = StringUtil.Jf( repeatElement);
    if (!cond) {
     props.su( "repeatelement", repeatElement, i);
    }
   }
   rootPath = StringUtil.fd( props.Oq("RepeatElement", 0), "");
   addSlash = false;
   cond = rootPath.EndsWith("/");
   if (!cond) {
    addSlash = true;
   }
   columnCount = 0;
   cond = operation == null;
   if (!cond) {
    columnCount = operation.y();
   } else {
    columnCount = columns.Length;
   }
   mappings = new KeyedMap<string, string>();
     for ( col = 0; col < columnCount; col++) {
    xPath = operation != null ? StringUtil.fd( operation.sO( col, "other:xPath"), "") : StringUtil.fd( columns[col].uu("other:xPath"), "");
    pushName = operation != null ? StringUtil.fG( operation.sO( col, "other:pushElementName"), false) : StringUtil.fG( columns[col].uu("other:pushElementName"), false);
    columnName = "";
    cond = operation == null;
    if (!cond) {
     columnName = operation.T( col);
    } else {
     columnName = columns[col].uu( "columnname");
     cond = !(columnName == null);
     if (!cond) {
      columnName = columns[col].uu( "info:name");
     }
    }
    isCurrency = false;
    cond = operation == null;
    if (!cond) {
     // Type code 7 marks a currency column. Both schema forms reach the same test, one through
     // operation.U and one through TypeMapper.Q on the type name.
     isCurrency = operation.U( columnName) == 7;
    } else {
     typeName = columns[col].uu( "datatypename");
     typeCode = TypeMapper.Q( StringUtil.fd( typeName, "varchar"));
     isCurrency = typeCode == 7;
    }
    cond = !isCurrency;
    if (!cond) {
     props.OL("currencyname#", columnName);
    }
    // In JSONROWS mode, an xPath that StringUtil.Jf accepts becomes the bare column name, with no
    // root prefix or {key} handling.
    cond = !jsonRows;
    if (!cond) {
     cond = !StringUtil.Jf( xPath);
     if (!cond) {
      xPath = columnName;
     }
    } else {
     cond = xPath.Length <= 0;
     if (!cond) {
      braceOpen = xPath.IndexOf( '{');
      braceClose = xPath.IndexOf('}');
      cond = braceOpen != 0 || !(braceOpen < braceClose);
      if (!cond) {
       key = PathUtil.J( xPath, braceOpen + 1, braceClose);
       prefix = props.uu(key);
       cond = StringUtil.Jf( prefix);
       if (!cond) {
        cond = braceClose == xPath.Length - 1;
        if (!cond) {
         xPath = prefix + PathUtil.B( xPath, braceClose + 1);
        } else {
         xPath = prefix;
         cond = xPath.EndsWith("/");
         if (!cond) {
          xPath += "/";
         }
         xPath += columnName;
        }
       }
      } else {
       cond = xPath.StartsWith("/");
       if (!cond) {
        xPath = rootPath + ( addSlash ? "/" : "") + xPath;
       }
      }
     } else {
      xPath = rootPath + ( addSlash ? "/" : "") + columnName;
     }
    }
    // Columns flagged pushElementName are written as repeat-name mappings and are kept out of the
    // mappings dictionary.
    cond = !pushName;
    if (!cond) {
     props.OL("repeatnameelementmappath#", xPath);
     props.OL("repeatnameelementmapname#", columnName.ToLower());
    } else {
     mappings.rZ( columnName.ToLower(), xPath);
    }
    cond = extraColumns == null;
    if (!cond) {
     System.Collections.IEnumerator enumerator = extraColumns.GetEnumerator();
     try {
       while (enumerator.MoveNext()) {
       extraColumn = (string)enumerator.Current;
       // An extra column like "addr.lines.x" belongs to column "addr". Each part after the first
       // extends the column's path, written as "[part]" when StringUtil.fm accepts it and as
       // "/part" otherwise.
       cond = !extraColumn.StartsWith( columnName + ".") || mappings.ContainsKey( extraColumn);
       if (!cond) {
        nestedPath = xPath;
        parts = StringUtil.aV( extraColumn, true, ".");
        for ( i = 1; i < parts.Length; i++) {
         cond = !StringUtil.fm( parts[i]);
         if (!cond) {
          nestedPath = nestedPath + "[" + parts[i] + "]";
         } else {
          nestedPath = nestedPath + "/" + parts[i];
         }
        }
        mappings.rZ( extraColumn.ToLower(), nestedPath);
       }
      }
     } finally {
      System.IDisposable disposable = enumerator as System.IDisposable;
      cond = disposable == null;
      if (!cond) {
       disposable.Dispose();
      }
     }
    }
   }
   // Mappings are emitted only after all columns are processed, so nested extra-column paths are
   // included.
   keys = mappings.J();
     while (keys.Zk()) {
    name = (string)keys.Zc();
    cond = !jsonRows;
    if (!cond) {
     // JSONROWS mappings go to the instance schema, not to props. In JSON mode, they go to props
     // as element-map pairs.
     schema.OL("rowcolumnmapname#", mappings.Q( name));
     schema.OL("rowcolumnmapalias#", name);
    } else {
     props.OL("elementmappath#", mappings.Q( name));
     props.OL("elementmapname#", name);
    }
   }
   cond = operation == null;
   if (!cond) {
    MetadataMerger.f( this.query, operation, props);
    cond = !paged;
    if (!cond) {
     cond = !(resultWriter == null);
     if (!cond) {
      resultWriter = new PagingHelper( props,this.query);
     }
     cond = !jsonRows;
     if (!cond) {
      resultWriter.ApplyTokenInput( props,action,jsonRows,schema);
     } else {
      resultWriter.ApplyPagingParams( props,action,jsonRows);
     }
    }
   }
   // In the reader branch, the RowSink is kept in a JsonPendingOperation under "getop", next to
   // the reader entry.
   cond = !paged;
   if (!cond) {
    action.sY( new RowSink(), props, handler);
   } else {
    sink = new RowSink();
    pageSize = StringUtil.fc( props.uu("pagesize"), 1000);
    reader = action.Hx( sink, props);
    reader.gO( 1);
    reader.gH( pageSize * 5);
    reader.gj( connection.WE( "timeout", 60));
    store = (StateStore)action.uF("statestore");
    entry = new StateEntry();
    entry.j = reader;
    pending = new JsonPendingOperation( sink);
    store.Nr( props.uu("iteratorid"), entry);
    store.Nr("getop", pending);
    this.FetchWithState( props, pageSize, store);
   }
  }
  /// <summary>
  /// Passes no state store, so a failure here leaves no store entries to remove.
  /// </summary>
  public int FetchRows( HttpRequest props, int maxRows)
  {
   int count = this.FetchWithState( props,maxRows,null);
   return count;
  }
  /// <summary>
  /// Pulls rows until maxRows is reached or reader.gu() reports true, and returns the count. A row
  /// is read before the limit is checked, so a maxRows of 0 or less can still return 1.
  /// </summary>
  public int FetchWithState( HttpRequest props, int maxRows, StateStore store)
  {
   int fetched = 0;
   bool wait = true;
   string iteratorId;
   int result;
   bool cond;
   try {
     while (true) {
     // The first poll of each round passes -1. Once a row has arrived, polls pass 0, so an empty
     // poll ends the inner loop instead of waiting.
     while (reader.gN( wait ? -1 : 0)) {
      fetched++;
      reader.gr( context);
      wait = false;
      cond = fetched < maxRows && !reader.gu();
      if (!cond) {
       break;
      }
     }
     // A 1 ms pause between rounds keeps the outer loop from spinning when no row is ready.
     System.Threading.Thread.Sleep(1);
     cond = fetched < maxRows && !reader.gu();
     if (!cond) {
      break;
     }
     wait = true;
    }
   } catch (ConnectorException) {
    // On failure, the reader and pending-operation entries are removed from the store, when one
    // was given, before rethrowing the original exception.
    iteratorId = props.uu("iteratorid");
    cond = store == null || StringUtil.Jf(iteratorId);
    if (!cond) {
     store.FH( iteratorId);
     store.FH( "getop");
    }
    throw;
   }
   result = fetched;
   return result;
  }
  public void DropErrorTable()
  {
   // Any failure is rewrapped as a ConnectorException with an empty first argument and the
   // original message.
   try {
    connection.qs().xP( ErrorInfo);
   } catch (System.Exception ex) {
    throw new ConnectorException("", ex.Message);
   }
  }
  public void WriteErrorInfo( RowSink sink)
  {
   try {
    ErrorWriter writer;
    ColumnDefinition2[] columns;
    int i;
    RowList row;
    // The table is dropped even when there is nothing to write, so stale error rows never survive
    // a new call.
    DropErrorTable();
    // Returns early when sink is null, sink.C() is null or sink.C().Ym() is 0.
    bool cond = sink != null && sink.C() != null && sink.C().Ym() != 0;
    if (!cond) {
     return;
    }
    writer = connection.qs();
    columns = new ColumnDefinition2[2];
    // Both columns use type code 16 with a size of 2000.
    columns[0] = new ColumnDefinition2( "URI", 16, 2000);
    columns[1] = new ColumnDefinition2( "Description", 16, 2000);
    writer.K( ErrorInfo,columns);
    i = 0;
     // Each row pairs item i of sink.C() with item i of sink.P(). The loop is bounded by sink.C()
     // alone, so sink.P() needs at least as many items.
     while (i < sink.C().Ym()) {
     row = new RowList();
     row.Add( sink.C().ds(i));
     row.Add( sink.P().ds(i));
     writer.P( ErrorInfo,row);
     i++;
    }
   } catch (System.Exception ex) {
    throw new ConnectorException("", ex.Message);
   }
  }
 }
}
