/*
 * Builds an OperationOptions object from connection settings read through hi, lets an
 * AnalyticsQueryCommand load schemas with it, and wraps the outcome in a CouchbaseResult. When
 * TempTableRules.u returns true for the query, the handler skips the command's rows and answers
 * Handled with a single TempTable marker. Otherwise the command's rows decide between Handled and
 * NotHandled. CouchbaseResult holds a status and a row list, and answers a null error, null extras
 * and a fresh empty statistics index.
 */
using System;

namespace App.Counters {
internal class CouchbaseConnector : QueryHandlerFactory {
  protected internal override IQueryResult CreateHandler(FromClause query) {
    OperationOptions options = new OperationOptions();

    options.isPrimary = false;
    options.environment = (ConnectionInfo)xn();
    options.schemaSource = query;

    options.keyspace = options.environment.hi("CouchbaseService");
    // A failure while parsing the Dataverse setting is swallowed and leaves columns null, so
    // schema loading still runs.
    try {
      options.columns = CouchbaseContext.ParseDataverseName(options.environment.hi("Dataverse"));
    } catch (Exception) {
      options.columns = null;
    }

    options.scope = options.environment.hi("PeriodsSeparator");
    options.collection = options.environment.hi("ChildSeparator");
    options.bucket = options.environment.hi("FlavorSeparator");
    options.name = options.environment.hi("DataverseSeparator");
    options.isDefault = StringHelper.tJ(options.environment.hi("FlexibleSchemas"), false);
    options.isCached = StringHelper.tJ(options.environment.hi("NewChildJoinsMode"), false);
    options.dns = StringHelper.tJ(options.environment.hi(CouchbaseContext.ServerSupportsCollectionsKey), false);
    options.isAsync = false;
    options.isStrict = false;
    options.isCompressed = false;
    options.isSet = false;
    options.isHidden = true;
    options.isSystem = true;
    options.isEnabled = false;
    options.isRequired = false;

    AnalyticsQueryCommand command = new AnalyticsQueryCommand();

    // Any exception from LoadSchemas is discarded, so the outcome is judged only by what
    // GetResultRows returns afterwards.
    try {
      command.LoadSchemas(options, 1, 0);
    } catch (Exception) {
    }

    ItemList<object> rows;
    IQueryResult result;
    // flag is false when TempTableRules.u returns true for query.Z(); that branch answers Handled
    // with a one-element list holding StatisticKind.TempTable.
    bool flag = !TempTableRules.u(query.Z());
    if (!flag) {
      rows = new ItemList<object>();
      rows.Add(StatisticKind.TempTable);
      result = new CouchbaseResult(ResultStatus.Handled, rows);
    }
    else {
      rows = command.GetResultRows();
      // Null or empty rows give NotHandled with a null list, which the CouchbaseResult constructor
      // turns into an empty list.
      flag = rows == null || !(rows.GetCount() > 0);
      if (!flag) {
        result = new CouchbaseResult(ResultStatus.Handled, rows);
      }
      else {
        result = new CouchbaseResult(ResultStatus.NotHandled, null);
      };
    }

    return result;
  }
}

internal sealed class CouchbaseResult : IQueryResult {
  private ResultStatus status;
  private ItemList<object> rows;

  internal CouchbaseResult(ResultStatus resultStatus, ItemList<object> resultRows) {
    status = resultStatus;

    // A null row list is replaced by a new empty ItemList, so GetRows never returns null.
    bool flag = resultRows == null;
    if (!flag) {
      this.rows = resultRows;
      return;
    }

    this.rows = new ItemList<object>();
  }

  public ResultStatus GetStatus() {
    ResultStatus result = status;
    return result;
  }

  public QueryStatement GetError() {
    QueryStatement error = null;
    return error;
  }

  public ItemList<object> GetRows() {
    ItemList<object> result = this.rows;
    return result;
  }

  /// <summary>
  /// A new empty index is built on every call; nothing is recorded here.
  /// </summary>
  public KeyIndex<StatisticKind, ItemList<object>> GetStatistics() {
    KeyIndex<StatisticKind, ItemList<object>> statistics = new KeyIndex<StatisticKind, ItemList<object>>();
    return statistics;
  }

  public KeyIndex<object, object> GetExtras() {
    KeyIndex<object, object> extras = null;
    return extras;
  }
}
}
