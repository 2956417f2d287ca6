/*
 * Caches column, table and procedure metadata for one catalog item, and turns a parsed statement
 * plus its bound parameters into a map from names to value text for a command. ResultCache keeps
 * one keyed store and one fill mode per metadata kind. Callers add entries and then set a kind's
 * mode, and a Complete mode lets lookups give a definite answer, including an empty one.
 * CommandParameterMapper.BuildParameters sets the statement and counter fields that its helpers
 * read. It then sends procedure calls to BuildProcedureParameters and other statements through
 * CollectParameters, the criteria walkers and AddColumnValue, which all store values through
 * AddValue. LicenseInstaller checks node attributes, fetches license data over HTTP and writes it
 * to a .lic file in the given directory.
 */
using System;
using QueryEngine;
using System.Collections.Generic;
namespace QueryEngine {
/// <summary>
/// Each kind's mode says how far its store can be trusted: Empty after construction or a full
/// clear, Partial after one entry is removed, and otherwise whatever SetState last assigned.
/// </summary>
internal sealed class ResultCache {
  /// <summary>
  /// Once a mode is Complete, SetState no longer changes it; only ClearValues resets it.
  /// </summary>
  private CachingMetadataQuery.CacheMode columnsMode;

  private CachingMetadataQuery.CacheMode tablesMode;

  private CachingMetadataQuery.CacheMode proceduresMode;

  /// <summary>
  /// Returned as is by GetOwner; the cache itself never reads it.
  /// </summary>
  private CatalogItem owner;

  /// <summary>
  /// ClearValues may replace these store references with new instances, so a reference held across
  /// a clear can differ from the live store.
  /// </summary>
  private ConnectionParams columnValues;

  private ConnectionParams tableValues;

  private ConnectionParams procedureValues;

  internal ResultCache(CatalogItem item) {
    owner = item;
    columnsMode = CachingMetadataQuery.CacheMode.Empty;
    tablesMode = CachingMetadataQuery.CacheMode.Empty;
    proceduresMode = CachingMetadataQuery.CacheMode.Empty;
    columnValues = new ConnectionParams();
    tableValues = new ConnectionParams();
    procedureValues = new ConnectionParams();
  }

  /// <summary>
  /// Inserts or overwrites under the normalized key. An existing entry is removed first so Add
  /// never meets a duplicate, so storing under the same name twice keeps only the second value.
  /// </summary>
  private static void StoreValue(string name, object value, ConnectionParams values) {
    string key = ScopedStore.NormalizeKey(name);
    bool missing = !values.ContainsKey(key);
    if (!missing) {
      values.Remove(key);
      values.Add(key, value);
    } else {
      values.Add(key, value);
    }
  }

  /// <summary>
  /// A null name gathers every stored value; a name gathers at most the one entry under its
  /// normalized key. A null result means the cache cannot answer. For example, with mode Partial an
  /// absent name 'x' gives null, while with mode Complete it gives an empty list.
  /// </summary>
  private static ValueList<object> LookupValues(CachingMetadataQuery.CacheMode mode, string name, ConnectionParams values) {
    ValueList<object> found = new ValueList<object>();
    IValueHolder enumerator;
    string key;
    ValueList<object> result;
    bool check = !(name == null);
    if (!check) {
      enumerator = values.GetEnumerator();
      while (enumerator.MoveNext()) {
        found.Add(values.Get(enumerator.GetKey()));
      }
    } else {
      key = ScopedStore.NormalizeKey(name);
      check = !values.ContainsKey(key);
      if (!check) {
        found.Add(values.Get(key));
      }
    }
    // A full listing from a cache that is not Complete could leave entries out, so it is refused.
    check = name != null || mode == CachingMetadataQuery.CacheMode.Complete;
    if (!check) {
      result = null;
    } else {
      // A named hit is always returned, but a miss counts as a real absence only when the cache is
      // Complete.
      check = found.Count() != 0 || mode == CachingMetadataQuery.CacheMode.Complete;
      if (!check) {
        result = null;
      } else {
        result = found;
      }
    }
    return result;
  }

  public CatalogItem GetOwner() {
    CatalogItem item = owner;
    return item;
  }

  /// <summary>
  /// A null name drops a kind's whole store and sets its mode to Empty. A name removes only that
  /// entry, from a clone that then replaces the store. The mode drops to Partial, since the kind no
  /// longer holds every item. An absent key or a kind other than the three changes nothing.
  /// </summary>
  public void ClearValues(CachingMetadataQuery.MetadataKind kind, string name) {
    string key;
    ConnectionParams columnsCopy, tablesCopy, proceduresCopy;
    bool check = name != null;
    if (!check) {
      check = kind != CachingMetadataQuery.MetadataKind.Columns;
      if (!check) {
        this.columnValues = new ConnectionParams();
        this.columnsMode = CachingMetadataQuery.CacheMode.Empty;
      } else {
        check = kind != CachingMetadataQuery.MetadataKind.Tables;
        if (!check) {
          this.tableValues = new ConnectionParams();
          this.tablesMode = CachingMetadataQuery.CacheMode.Empty;
        } else {
          check = kind != CachingMetadataQuery.MetadataKind.Procedures;
          if (!check) {
            this.procedureValues = new ConnectionParams();
            this.proceduresMode = CachingMetadataQuery.CacheMode.Empty;
          }
        }
      }
    } else {
      key = ScopedStore.NormalizeKey(name);
      // A missing key falls through to the tests for the other kinds, but those also fail because
      // the kind differs, so at most one store is touched.
      check = kind != CachingMetadataQuery.MetadataKind.Columns || !this.columnValues.ContainsKey(key);
      if (!check) {
        columnsCopy = (ConnectionParams) this.columnValues.Clone();
        columnsCopy.Remove(key);
        this.columnValues = columnsCopy;
        this.columnsMode = CachingMetadataQuery.CacheMode.Partial;
      } else {
        check = kind != CachingMetadataQuery.MetadataKind.Tables || !this.tableValues.ContainsKey(key);
        if (!check) {
          tablesCopy = (ConnectionParams) this.tableValues.Clone();
          tablesCopy.Remove(key);
          this.tableValues = tablesCopy;
          this.tablesMode = CachingMetadataQuery.CacheMode.Partial;
        } else {
          check = kind != CachingMetadataQuery.MetadataKind.Procedures || !this.procedureValues.ContainsKey(key);
          if (!check) {
            proceduresCopy = (ConnectionParams) this.procedureValues.Clone();
            proceduresCopy.Remove(key);
            this.procedureValues = proceduresCopy;
            this.proceduresMode = CachingMetadataQuery.CacheMode.Partial;
          }
        }
      }
    }
  }

  /// <summary>
  /// Assigns the mode for one kind unless that kind is already Complete. For example, a Partial
  /// passed after Complete is ignored until ClearValues resets the kind.
  /// </summary>
  public void SetState(CachingMetadataQuery.MetadataKind kind, CachingMetadataQuery.CacheMode mode) {
    bool check = kind != CachingMetadataQuery.MetadataKind.Columns;
    if (!check) {
      check = this.columnsMode == CachingMetadataQuery.CacheMode.Complete;
      if (!check) {
        this.columnsMode = mode;
      }
    } else {
      check = kind != CachingMetadataQuery.MetadataKind.Tables;
      if (!check) {
        check = this.tablesMode == CachingMetadataQuery.CacheMode.Complete;
        if (!check) {
          this.tablesMode = mode;
        }
      } else {
        check = kind != CachingMetadataQuery.MetadataKind.Procedures;
        if (!check) {
          check = this.proceduresMode == CachingMetadataQuery.CacheMode.Complete;
          if (!check) {
            this.proceduresMode = mode;
          }
        }
      }
    }
  }

  /// <summary>
  /// Sends the value to the store for its kind and ignores other kinds. It leaves the mode as it
  /// is, so a kind's mode changes only through SetState or ClearValues.
  /// </summary>
  public void AddValue(CachingMetadataQuery.MetadataKind kind, string name, object value) {
    bool check = kind != CachingMetadataQuery.MetadataKind.Columns;
    if (!check) {
      ResultCache.StoreValue(name, value, this.columnValues);
    } else {
      check = kind != CachingMetadataQuery.MetadataKind.Tables;
      if (!check) {
        ResultCache.StoreValue(name, value, this.tableValues);
      } else {
        check = kind != CachingMetadataQuery.MetadataKind.Procedures;
        if (!check) {
          ResultCache.StoreValue(name, value, this.procedureValues);
        }
      }
    }
  }

  /// <summary>
  /// An unknown kind gives null, which callers cannot tell apart from a cache miss.
  /// </summary>
  public ValueList<object> GetValues(CachingMetadataQuery.MetadataKind kind, string name) {
    ValueList<object> result;
    bool check = kind != CachingMetadataQuery.MetadataKind.Columns;
    if (!check) {
      result = ResultCache.LookupValues(columnsMode, name, this.columnValues);
    } else {
      check = kind != CachingMetadataQuery.MetadataKind.Tables;
      if (!check) {
        result = ResultCache.LookupValues(tablesMode, name, this.tableValues);
      } else {
        check = kind != CachingMetadataQuery.MetadataKind.Procedures;
        if (!check) {
          result = ResultCache.LookupValues(proceduresMode, name, this.procedureValues);
        } else {
          result = null;
        }
      }
    }
    return result;
  }
}

/// <summary>
/// Per-call state lives in fields. BuildParameters resets statement, mappedNameCounter and values,
/// while columnSets is filled on first use and kept after that.
/// </summary>
internal class CommandParameterMapper {
  private ConnectionBase connection;

  private ColumnCheck statement;

  /// <summary>
  /// Numeric suffix for generated mappedname keys; it restarts at 1 on each BuildParameters call.
  /// </summary>
  private int mappedNameCounter;

  private AliasMap<string, ColumnSet> columnSets;

  private ConnectionParams values = new ConnectionParams();

  public CommandParameterMapper(ConnectionBase owner) {
    this.connection = owner;
  }

  /// <exception cref="QueryEngine.ConnectionException"/>
  public ConnectionParams BuildParameters(DbCommandRequest request, ParameterList parameters) {
    // The statement and counter are set first because every helper reads them from the fields.
    statement = request.GetStatement();
    mappedNameCounter = 1;
    values = new ConnectionParams();
    int mode = 0;
    ConnectionParams result;
    // Command type 4 or a procedure call goes to BuildProcedureParameters. Any other statement
    // needs a known kind, unless the connection supports the request and StrictCommandType is off;
    // otherwise a ConnectionException is thrown.
    bool check = request.GetCommandType() == 4 || statement.IsProcedureCall();
    if (!check) {
      check = !(statement.GetKind() == ColumnKind.Unknown);
      if (!check) {
        check = ConnectionHelper.IsSupported(this.connection, request) && !ConfigurationLookup.Instance.GetBool(SettingKey.StrictCommandType, true);
        if (!check) {
          throw ErrorFactory.Create("ConnectionException", "Invalid statement for the command type specified.", new object[0]);
        }
      }
      // mode tells CollectParameters the statement kind: 2 for update, 1 for select or
      // select-into, 3 for delete, 4 for insert, and 0 for anything else, which skips the column
      // list.
      check = !(statement.GetKind() == ColumnKind.Update);
      if (!check) {
        mode = 2;
      } else {
        check = statement.GetKind() != ColumnKind.Select && !(statement.GetKind() == ColumnKind.SelectInto);
        if (!check) {
          mode = 1;
        } else {
          check = !(statement.GetKind() == ColumnKind.Delete);
          if (!check) {
            mode = 3;
          } else {
            check = !(statement.GetKind() == ColumnKind.Insert);
            if (!check) {
              mode = 4;
            }
          }
        }
      }
      // A statement with no parsed query gives an empty map.
      check = statement.GetQuery() == null;
      if (!check) {
        CollectParameters(values, statement.GetQuery(), parameters, mode);
      }
    } else {
      values = BuildProcedureParameters(parameters);
    }
    result = values;
    return result;
  }

  private void CollectParameters(ConnectionParams target, ColumnSpec query, ParameterList parameters, int mode) {
    // A bulk insert, update or delete with a source query adds nothing. Otherwise each ColumnExpr
    // in the column list is added with allowMultiple true, so a column listed twice collects a
    // list of values, and then the criteria are walked.
    bool isInsert = query is IBulkInsert && ((IBulkInsert) query).GetSource() != null;
    bool isUpdate = query is IBulkUpdate && ((IBulkUpdate) query).GetSource() != null;
    bool isDelete = query is IBulkDelete && ((IBulkDelete) query).GetSource() != null;
    ColumnSet columns;
    INode node;
    IQueryClause table;
    bool check = !isInsert && !isUpdate && !isDelete;
    if (check) {
      check = query.GetColumns() == null || mode == 0;
      if (!check) {
        columns = null;
        IReferenceEnumerator<INode> nodes = query.GetColumns().GetEnumerator();
        try {
          while (nodes.MoveNext()) {
            node = nodes.Current;
            // For updates, when PreserveColumnNames is off, each column is checked against the
            // target table's column set, fetched once, on the first column.
            check = !(mode == 2);
            if (!check) {
              check = ConfigurationLookup.Instance.GetBool(SettingKey.PreserveColumnNames, false);
              if (!check) {
                check = !(columns == null);
                if (!check) {
                  table = query.GetTable();
                  columns = this.connection.GetColumnSetWithFlags(table.GetCatalog(), table.GetSchema(), table.GetName(), false, true);
                }
                ValidateColumn(this.connection, node, columns);
              }
            }
            check = !(node is ColumnExpr);
            if (!check) {
              AddColumnValue(target, (ColumnExpr) node, null, parameters, true);
            }
          }
        } finally {
          check = nodes == null;
          if (!check) {
            ((IDisposable) nodes).Dispose();
          }
        }
      }
      check = query.GetCriteria() == null;
      if (!check) {
        // The connection option EnableLooseCriteriaEvaluation picks the loose walk; without it the
        // strict walk runs.
        check = !this.connection.HasOption("EnableLooseCriteriaEvaluation", false);
        if (!check) {
          CollectLooseCriteria(target, query.GetCriteria(), parameters);
        } else {
          CollectStrictCriteria(target, query.GetCriteria(), parameters);
        }
      }
    }
  }

  /// <exception cref="QueryEngine.ConnectionException"/>
  private void CollectLooseCriteria(ConnectionParams target, ITerm term, ParameterList parameters) {
    // Loose walk: unwraps wrapper terms and recurses into both sides of every pair, whatever its
    // operator. It adds any comparison whose left side is a column, whatever the comparison
    // operator, so 'a = 1 OR b > 2' gives values for a and b.
    bool check = !(term is IWrapTerm);
    if (!check) {
      CollectLooseCriteria(target, ((IWrapTerm) term).GetInner(), parameters);
    } else {
      check = !(term is ISpanTerm);
      if (!check) {
        check = !(((ISpanTerm) term).GetColumn() is ColumnExpr);
        if (!check) {
          AddColumnValue(target, (ColumnExpr) ((ISpanTerm) term).GetColumn(), ((ISpanTerm) term).GetValue(), parameters, false);
        }
      } else {
        check = !(term is IPairTerm);
        if (!check) {
          CollectLooseCriteria(target, ((IPairTerm) term).GetLeft(), parameters);
          CollectLooseCriteria(target, ((IPairTerm) term).GetRight(), parameters);
        }
      }
    }
  }

  /// <summary>
  /// Strict walk: only equality comparisons against a column are taken. A pair whose operator is
  /// not And clears the whole target, including values already taken from the column list, and
  /// returns false, which stops the walk at every level. Other comparisons are skipped but still
  /// return true. For example, 'a = 1 AND b = 2' gives a and b, while 'a = 1 OR b = 2' gives an
  /// empty map.
  /// </summary>
  private bool CollectStrictCriteria(ConnectionParams target, ITerm term, ParameterList parameters) {
    ISpanTerm comparison;
    IPairTerm pair;
    bool check = !(term is ISpanTerm);
    if (!check) {
      comparison = (ISpanTerm) term;
      check = comparison.GetOperator() != ColumnCategory.Equal || !(comparison.GetColumn() is ColumnExpr);
      if (!check) {
        AddColumnValue(target, (ColumnExpr) ((ISpanTerm) term).GetColumn(), ((ISpanTerm) term).GetValue(), parameters, false);
      }
    } else {
      check = !(term is IPairTerm);
      if (!check) {
        pair = (IPairTerm) term;
        check = pair.GetOperator() == FilterOperator2.And;
        if (!check) {
          target.Clear();
          return false;
        }
        check = CollectStrictCriteria(target, pair.GetLeft(), parameters);
        if (!check) {
          return false;
        }
        check = CollectStrictCriteria(target, pair.GetRight(), parameters);
        if (!check) {
          return false;
        }
      }
    }
    return true;
  }

  /// <summary>
  /// Turns one column's value into text and stores it through AddValue. With no explicit value, the
  /// column's own term is used, as for an item in a SET list. The column definition comes from the
  /// result-set map under the column's table or the statement table, and falls back to type 16 with
  /// size 2000.
  /// </summary>
  private void AddColumnValue(ConnectionParams target, ColumnExpr column, ITerm value, ParameterList parameters, bool allowMultiple) {
    string tableName = statement.GetQuery().GetTableName().ToLower();
    string columnName = column.GetName();
    string key;
    ColumnSet tableColumns;
    string baseName;
    ValueFormatter formatter, parser;
    ColumnSet columns;
    ColumnDefinition definition;
    QueryParameter2 parameter;
    object raw;
    string text;
    object parsed;
    TextBuilder list;
    ITerm item;
    LiteralKind kind;
    string itemText;
    ColumnSchema literal;
    string literalText;
    ColumnSchema constant;
    string formatted, unparsed;
    bool check = !(value == null);
    if (!check) {
      value = column.GetTerm();
    }
    key = columnName;
    // With UseInternalColumnNames on, the key becomes the table's internalcolumnname property for
    // the suffix-stripped name. The plain column name is kept when the name is unknown or the
    // property is empty.
    check = !ConfigurationLookup.Instance.IsEnabled(SettingKey.UseInternalColumnNames);
    if (!check) {
      tableColumns = this.connection.GetColumnSetWithFlags(null, null, tableName, false, true);
      baseName = StripSuffix(columnName);
      check = !tableColumns.Contains(baseName);
      if (!check) {
        key = tableColumns.GetProperty(baseName, "internalcolumnname");
      }
      check = key != null && key.Length > 0;
      if (!check) {
        key = columnName;
      }
    }
    // Strings are read with the primary command's parser and written with the secondary command's
    // formatter.
    formatter = this.connection.GetSecondaryCommand();
    parser = this.connection.GetPrimaryCommand();
    columns = null;
    check = column.GetTable() == null;
    if (!check) {
      columns = GetColumnSets().Get(column.GetTable().GetName());
    } else {
      columns = GetColumnSets().Get(tableName);
    }
    definition = new ColumnDefinition(column.GetName(), 16, 2000);
    check = columns == null || !columns.Contains(column.GetName());
    if (!check) {
      definition = columns.GetColumn(column.GetName());
    }
    check = !TermHelper.IsParameterMarker(value);
    if (!check) {
      parameter = FindParameter(parameters, ((ParameterMarker) value).GetName());
      // A parameter marker is skipped when the parameter is missing or has no value, or when the
      // target already holds this column name, so the first binding wins.
      check = parameter == null || parameter.GetValue() == null || target.ContainsKey(columnName);
      if (!check) {
        raw = parameter.GetValue();
        check = !(raw is string);
        if (!check) {
          // String values for data types 5, 6, 7, 8 and 15 are parsed to the column type and
          // formatted again; other strings pass through as given, and values that are not strings
          // are formatted directly.
          check = 7 != definition.GetDataType() && 8 != definition.GetDataType() && 15 != definition.GetDataType() && 6 != definition.GetDataType() && !(5 == definition.GetDataType());
          if (!check) {
            parsed = parser.Parse((string) raw, definition.GetDataType(), definition.GetSize());
            text = formatter.Format(parsed);
          } else {
            text = (string) raw;
          }
        } else {
          text = formatter.Format(parameter.GetValue());
        }
        check = text == null;
        if (!check) {
          AddValue(target, key, text, allowMultiple);
        }
      }
    } else {
      // An array term becomes a comma list in parentheses, with string and date items in single
      // quotes; items 1 and 'x' give (1,'x').
      check = !(value is IArrayTerm);
      if (!check) {
        list = new TextBuilder();
        ITerm[] items = ((IArrayTerm) value).GetItems();
        for (int index = 0; index < items.Length; index++) {
          item = items[index];
          check = list.Length() <= 0;
          if (!check) {
            list.Append(",");
          }
          kind = LiteralKind.None;
          itemText = "";
          check = !TermHelper.IsParameterMarker(item);
          if (!check) {
            parameter = FindParameter(parameters, ((ParameterMarker) item).GetName());
            check = parameter == null || parameter.GetValue() == null || target.ContainsKey(columnName);
            if (!check) {
              kind = ConnectionHelper.GetLiteralKind(definition.GetDataType());
              raw = parameter.GetValue();
              check = !(raw is string);
              if (!check) {
                check = 7 != definition.GetDataType() && 8 != definition.GetDataType() && 15 != definition.GetDataType() && 6 != definition.GetDataType() && !(5 == definition.GetDataType());
                if (!check) {
                  parsed = parser.Parse((string) raw, definition.GetDataType(), definition.GetSize());
                  itemText = formatter.Format(parsed);
                } else {
                  itemText = (string) raw;
                }
              } else {
                itemText = formatter.Format(raw);
              }
            }
          } else {
            // A typed literal is parsed with the default formatter and formatted again; any other
            // literal keeps its text.
            literal = item.GetLiteral();
            kind = literal.GetKind();
            literalText = literal.GetText("");
            check = !(LiteralKind.Typed == kind);
            if (!check) {
              parsed = ValueFormatter.Default.Parse(literalText, definition.GetDataType(), definition.GetSize());
              itemText = formatter.Format(parsed);
            } else {
              itemText = literalText;
            }
          }
          check = kind != LiteralKind.String && !(kind == LiteralKind.Date);
          if (!check) {
            list.Append("'").Append(itemText).Append("'");
          } else {
            list.Append(itemText);
          }
        }
        AddValue(target, key, "(" + list.ToString() + ")", allowMultiple);
      } else {
        check = !(value is ParameterMarker);
        if (!check) {
          constant = value != null ? value.GetLiteral() : null;
          // A missing or Null literal adds nothing.
          check = constant == null || constant.GetKind() == LiteralKind.Null;
          if (!check) {
            // Types 7, 8 and 15 always go through parse and format: typed literals with the
            // default parser, others with the connection's parser.
            check = 7 != definition.GetDataType() && 8 != definition.GetDataType() && !(15 == definition.GetDataType());
            if (!check) {
              check = !(constant.GetKind() == LiteralKind.Typed);
              if (!check) {
                parsed = ValueFormatter.Default.Parse(constant.GetText(null), definition.GetDataType(), definition.GetSize());
                formatted = formatter.Format(parsed);
              } else {
                parsed = parser.Parse(constant.GetText(null), definition.GetDataType(), definition.GetSize());
                formatted = formatter.Format(parsed);
              }
            } else {
              // Types 5 and 6 are parsed with the connection parser. On a ConnectionException the
              // raw text is kept if AllowUnparsedValues is on, and otherwise the error is
              // rethrown. Any other type keeps the literal text.
              check = 6 != definition.GetDataType() && !(5 == definition.GetDataType());
              if (!check) {
                unparsed = constant.GetText(null);
                try {
                  parsed = parser.Parse(unparsed, definition.GetDataType(), definition.GetSize());
                } catch (ConnectionException bad) {
                  check = !this.connection.GetBoolSetting(SettingKey.AllowUnparsedValues, false);
                  if (!check) {
                    parsed = unparsed;
                  } else {
                    throw bad;
                  }
                }
                formatted = formatter.Format(parsed);
              } else {
                formatted = constant.GetText(null);
              }
            }
            check = formatted == null;
            if (!check) {
              AddValue(target, key, formatted, allowMultiple);
            }
          }
        }
      }
    }
  }

  private AliasMap<string, ColumnSet> GetColumnSets() {
    AliasMap<string, ColumnSet> result;
    // Built on first use from the statement's query. Any failure is swallowed and leaves an empty
    // map, so lookups fall back to the default column definition.
    bool check = !(this.columnSets == null);
    if (!check) {
      this.columnSets = new AliasMap<string, ColumnSet>();
      check = statement.GetQuery() == null;
      if (!check) {
        try {
          this.columnSets = this.connection.GetResultSetMap(statement.GetQuery());
        } catch (System.Exception) {
        }
      }
    }
    result = this.columnSets;
    return result;
  }

  /// <exception cref="QueryEngine.ConnectionException"/>
  private static void ValidateColumn(ConnectionBase owner, INode node, ColumnSet columns) {
    // Throws ColumnDoesNotExistException for a name not in the set. Unless
    // allowreadonlycolumnsinupdate is set, it then throws ReadOnlyException for a read-only
    // column.
    bool check = columns.Contains(node.GetName());
    if (!check) {
      string errorName = "ColumnDoesNotExistException";
      string message = "The column [{0}] does not exist";
      throw ErrorFactory.Create(errorName, message, new object[] { node.GetName() });
    }
    check = owner.HasOption("allowreadonlycolumnsinupdate", false);
    if (!check) {
      check = !columns.IsReadOnly(node.GetName());
      if (!check) {
        string errorName = "ReadOnlyException";
        string message = "Column [{0}] could not be updated. This column is read-only.";
        throw ErrorFactory.Create(errorName, message, new object[] { node.GetName() });
      }
    }
  }

  private static QueryParameter2 FindParameter(ParameterList parameters, string name) {
    QueryParameter2 parameter = ConnectionHelper.FindParameter(parameters, name);
    return parameter;
  }

  /// <summary>
  /// Returns the name of the column either with or without the given suffix
  /// </summary>
  private static string StripSuffix(string name) {
    // Cuts at the first '#', so 'Price#2' gives 'Price'. When that leaves nothing, as for '#2',
    // every '#' becomes '_' instead, giving '_2'.
    string prefix, result;
    bool check = name.IndexOf("#") != -1;
    if (!check) {
      result = name;
    } else {
      prefix = name.Substring(0, name.IndexOf('#'));
      check = !StringHelper.IsNullOrEmpty(prefix);
      if (!check) {
        prefix = StringHelper.Replace(name, "#", "_");
      }
      result = prefix;
    }
    return result;
  }

  /// <summary>
  /// Types come from the procedure's metadata. An Execute statement names the procedure directly;
  /// otherwise the query's table clause stands for it.
  /// </summary>
  private ConnectionParams BuildProcedureParameters(ParameterList parameters) {
    ConnectionParams result = new ConnectionParams();
    ValueFormatter formatter = this.connection.GetSecondaryCommand();
    ValueFormatter parser = this.connection.GetPrimaryCommand();
    IQueryClause procedure = statement.GetKind() == ColumnKind.Execute ? new IQueryClause(statement.GetProcedureName()) : statement.GetQuery().GetTable();
    ProcedureParameterInfo[] infos = new ProcedureParameterInfo[0];
    ParameterCollection inputs = new ParameterCollection();
    System.Exception error;
    try {
      // A metadata failure is logged rather than thrown. With no metadata, every parameter falls
      // back to type 16 with size 255.
      infos = this.connection.GetValueLists(procedure.GetCatalog(), procedure.GetSchema(), procedure.GetName());
    } catch (System.Exception ex) {
      error = ex;
      this.connection.LogErrorException(error, 0);
    }
    ProcedureParameterInfo info;
    bool check;
    for (int index = 0; index < infos.Length; index++) {
      info = infos[index];
      // Only metadata entries with direction 1 or 2 are matched against the parameters.
      check = 1 != info.GetDirection() && !(2 == info.GetDirection());
      if (!check) {
        inputs.Add(info);
      }
    }
    QueryParameter2 parameter;
    int hash;
    string name;
    int found, dataType, size;
    ProcedureParameterInfo match;
    object value;
    string text;
    object parsed;
    for (int position = 0; parameters != null && position < parameters.Count(); position++) {
      parameter = parameters.Get(position);
      // Parameters with no name or no value are dropped. The '#' suffix is removed only for the
      // metadata lookup, so 'p#1' looks up 'p', but the entry is stored under the full name.
      check = parameter.GetName() != null && parameter.GetValue() != null;
      if (check) {
        hash = parameter.GetName().IndexOf('#');
        name = hash > -1 ? parameter.GetName().Substring(0, hash) : parameter.GetName();
        found = inputs.IndexOfParameter(name);
        dataType = 16;
        size = 255;
        check = found <= -1;
        if (!check) {
          match = ((ColumnCollectionBase<ProcedureParameterInfo>) inputs).GetAt(found);
          dataType = match.GetDataType();
          size = match.GetSize();
        }
        value = parameter.GetValue();
        text = value.ToString();
        check = !(value is string);
        if (!check) {
          // String values for types 6, 7, 8 and 15 are parsed and formatted again. If that throws,
          // the text stays as the value's ToString result.
          check = 7 != dataType && 8 != dataType && 15 != dataType && !(6 == dataType);
          if (!check) {
            try {
              parsed = parser.Parse((string) value, dataType, size);
              text = formatter.Format(parsed);
            } catch (System.Exception) {
            }
          } else {
            text = (string) value;
          }
        } else {
          text = formatter.Format(parameter.GetValue());
        }
        result.Add(parameter.GetName(), text);
      }
    }
    return result;
  }

  private void AddValue(ConnectionParams target, string name, string value, bool allowMultiple) {
    // The key is the suffix-stripped name unless PreserveColumnNames is on.
    string key = ConfigurationLookup.Instance.IsEnabled(SettingKey.PreserveColumnNames) ? name : StripSuffix(name);
    // With MapParameterNames on, the real name is stored under map:mappednameN and the value under
    // mappednameN. For example, counter 1 and 'Name' give map:mappedname1 = Name and mappedname1 =
    // value, and the counter moves to 2.
    bool mapNames = ConfigurationLookup.Instance.IsEnabled(SettingKey.MapParameterNames);
    bool check;
    object existing;
    string first;
    ValueList<string> list;
    check = !mapNames;
    if (!check) {
      target.Add("map:mappedname" + mappedNameCounter, key);
      int current = mappedNameCounter++;
      key = "mappedname" + current;
    }
    // With allowMultiple set and the key already present, the entry turns into a list: 'a' then
    // 'b' gives a list holding a and b, and a third value is appended to it.
    check = !target.ContainsKey(key) || !allowMultiple;
    if (!check) {
      existing = target.Get(key);
      check = !(existing is ValueList<string>);
      if (!check) {
        ((ValueList<string>) existing).Add(value);
      } else {
        first = (string) existing;
        target.Remove(key);
        list = new ValueList<string>();
        list.Add(first);
        list.Add(value);
        target.Add(key, list);
      }
    } else {
      target.Add(key, value);
    }
  }
}

/// <summary>
/// Used for its side effect alone: SetStatement downloads license data and saves it, and
/// GetStatement always returns null.
/// </summary>
internal sealed class LicenseInstaller: IStatementBuilder {
  public string GetStatement() {
    string statement = null;
    return statement;
  }

  public void SetStatement(IDocumentNode node) {
    string name = node.GetAttribute("Name");
    string email = node.GetAttribute("Email");
    string productKey = node.GetAttribute("ProductKey");
    string fileLocation = node.GetAttribute("FileLocation");
    // An empty ProductKey means a trial request, which needs Name and Email. In both cases
    // FileLocation must name an existing directory, and all checks run before any network call.
    bool isTrial = StringHelper.IsNullOrEmpty(productKey);
    string productCode, buildNumber, providerNamespace, licenseHost, licenseKind, nodeId;
    TextBuilder url;
    HttpRequester request;
    byte[] response;
    string content, path;
    bool check = !isTrial;
    if (!check) {
      check = !StringHelper.IsNullOrEmpty(name);
      if (!check) {
        throw new ConnectionException("","The 'Name' is required.");
      }
      check = !StringHelper.IsNullOrEmpty(email);
      if (!check) {
        throw new ConnectionException("","The 'Email' is required.");
      }
    }
    check = !StringHelper.IsNullOrEmpty(fileLocation);
    if (!check) {
      throw new ConnectionException("","The 'FileLocation' is required.");
    }
    check = StringHelper.Exists(fileLocation);
    if (!check) {
      throw new ConnectionException("","The location doesn\'t exist. \'" + fileLocation + "\'");
    }
    check = StringHelper.IsDirectory(fileLocation);
    if (!check) {
      throw new ConnectionException("","The FileLocation should be a directory name.");
    }
    productCode = ProviderDefaults.ProductCode;
    buildNumber = ProviderDefaults.BuildNumber;
    providerNamespace = ProviderDefaults.ProviderNamespace;
    licenseHost = "lic.vendor.example/lic/";
    licenseKind = isTrial ? "trial license" : "license";
    nodeId = MachineInfo.GetNodeId();
    url = new TextBuilder();
    // Name is sent as both uid and name. A trial request adds a trial action, and a keyed request
    // adds the product key as the serial.
    url.Append("").Append(licenseHost).Append("?prod=").Append(productCode).Append("&nodeid=").Append(nodeId).Append("" + buildNumber).Append("&uid=").Append(name).Append("&name=").Append(name).Append("&email=").Append(email).Append("&canemail=").Append("0").Append("&c=").Append("1").Append("&setup=").Append("true");
    check = !isTrial;
    if (!check) {
      url.Append("&a=").Append("itrial");
      url.Append("&exp=").Append("0");
    } else {
      url.Append("&sno=").Append(productKey);
      url.Append("" + "true");
      url.Append("&a=").Append("xset");
    }
    request = new HttpRequester(null,this);
    // Any failure while sending the request is rethrown as a ConnectionException that names the
    // license kind.
    try {
      request.Configure("EncodeURL=true");
      request.SetMethod(1);
      request.Get(url.ToString());
    } catch (System.Exception ex) {
      throw new ConnectionException("","Unable to download " + licenseKind + " file: " + StringHelper.GetMessage(ex),ex);
    }
    response = request.GetResponseBody();
    content = StringHelper.GetString(response);
    // Content not starting with REGEDIT4 is rejected and echoed in the error; valid content is
    // written to a file named after ProviderNamespace with a .lic extension inside FileLocation.
    check = content.StartsWith("REGEDIT4");
    if (!check) {
      throw new ConnectionException("","Invalid " + licenseKind + " data: " + content);
    }
    path = StringHelper.CombinePath(fileLocation,providerNamespace + ".lic");
    try {
      StringHelper.WriteFile(content,path,false);
    } catch (System.Exception ex) {
      throw new ConnectionException("","Unable to write " + licenseKind + " file: " + StringHelper.GetMessage(ex),ex);
    }
  }

  public LicenseInstaller() {
  }
}
}
