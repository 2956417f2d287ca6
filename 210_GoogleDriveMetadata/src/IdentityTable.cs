/*
 * Reports, for each row of the connection's last result, its key, batch, operation label and error
 * message as the sys_identity table. GetRows takes the result object from nt(), resolves its key
 * column through GetResultValue and maps the query's operation type to a label. Rows come from the
 * result's row list, or, when that list is null, from a statement run against the LastResultInfo
 * table. In both paths Message is set only for rows whose Success check fails and which carry
 * error text.
 */
using System;

namespace GoogleDrive.Metadata
{
  sealed class IdentityTable : uuP
  {
    public static readonly int IdIndex = 0;
    public static readonly int BatchIndex = 1;
    public static readonly int OperationIndex = 2;
    public static readonly int MessageIndex = 3;
    public IdentityTable() : base("sys_identity")
    {
    }
    public override void BuildColumns()
    {
      // Four columns with k empty, so dzo holds exactly the four index positions.
      dzp = 4;
      k = new ujL[0];
      dzo = new ColumnInfo[dzp + k.Length];
      dzo[IdIndex] = o(IdIndex, "Id", 255);
      dzo[BatchIndex] = o(BatchIndex, "Batch", 255);
      dzo[OperationIndex] = o(OperationIndex, "Operation", 255);
      dzo[MessageIndex] = o(MessageIndex, "Message", 255);
      base.BuildColumns();
    }
    public override ChangeList<ChangeRow> GetRows(DatabaseConnection connection, ISqlClause clause, ExecutionOptions options)
    {
      FileConnection fileConnection = (FileConnection)((uuY)connection).Xc();
      uCf lastResult = fileConnection.nt();
      ChangeList<ChangeRow> rows = new ChangeList<ChangeRow>();
      // With no result object, the empty list is returned.
      if (lastResult != null)
      {
        // The key column name comes from the table the result names; an empty string means none
        // was found.
        string keyColumn = GetResultValue(lastResult.E(), fileConnection);
        ChangeList<ChangeRow> resultRows = lastResult.m();
        string batch = lastResult.F();
        QueryData query = lastResult.K();
        // Operation codes 4, 6, 3 and 5 map to INSERTED, UPDATED, DELETED and UPSERTED; any other
        // code, or a null query, leaves UNKNOWN.
        string operation = "UNKNOWN";
        if (query != null)
        {
          if (query.j() == (OperationType)4)
          {
            operation = "INSERTED";
          }
          else if (query.j() == (OperationType)6)
          {
            operation = "UPDATED";
          }
          else if (query.j() == (OperationType)3)
          {
            operation = "DELETED";
          }
          else if (query.j() == (OperationType)5)
          {
            operation = "UPSERTED";
          }
        }
        if (resultRows != null)
        {
          jXa<ChangeRow> enumerator = resultRows.fI();
          try
          {
            while (enumerator.MoveNext())
            {
              ChangeRow resultRow = enumerator.Current;
              jXu values = new jXu(dzo.Length);
              values.D(dzo.Length);
              // Without a key column name, the Id is read from a column literally named Id.
              values.V(IdIndex, resultRow.dU((ConnectionStringUtil.BU(keyColumn) ? "Id" : keyColumn)));
              values.V(BatchIndex, batch);
              values.V(OperationIndex, operation);
              if (!ConnectionStringUtil.cG(resultRow.dU("Success"), false))
              {
                string errorMessage = resultRow.dU("ErrorMessage");
                string errorCode = resultRow.dU("ErrorStatusCode");
                if (!ConnectionStringUtil.BU(errorMessage))
                {
                  // Message is "code:text" when an error code exists, or "FAILED" when only the
                  // text does. For example, code 404 with text "Not found" gives "404:Not found";
                  // a code without text leaves Message unset.
                  string message = (ConnectionStringUtil.BU(errorCode) ? "FAILED" : (string.Concat(errorCode, (":"), errorMessage)));
                  values.V(MessageIndex, message);
                }
              }
              ChangeRow row = new jYC(new jMI("", new jRt(false, base.t, values, (jXu)null)), true);
              rows.Add(row);
            }
          }
          finally
          {
            // The enumerator is disposed even when building a row throws.
            if (enumerator != null)
            {
              ((IDisposable)(enumerator)).Dispose();
            }
          }
        }
        else
        {
          // When the result kept no row list, the rows are read instead by running a statement for
          // the LastResultInfo table.
          CMv metadata = fileConnection.nO();
          PreparedStatement statement = null;
          ConnectionContext context = null;
          SchemaMapping mapping;
          try
          {
            QualifiedName tableName = new QualifiedName("LastResultInfo");
            statement = metadata.kU(tableName);
            DatabaseConnection target = metadata.kr(tableName);
            context = target.en(statement, null, 0);
            mapping = new SchemaMapping(context.BO());
          }
          catch (Exception)
          {
            // Any failure while preparing or opening the statement releases whatever was created
            // and returns the rows gathered so far, which is still the empty list.
            if (context != null)
            {
              context.BP();
            }
            if (statement != null)
            {
              statement.IG();
            }
            return rows;
          }
          try
          {
            int successIndex = mapping.s("Success", null);
            int errorCodeIndex = mapping.s("ErrorStatusCode", null);
            int errorMessageIndex = mapping.s("ErrorMessage", null);
            // -1 marks "no key column", and Id is then left unset in every row.
            int keyIndex = (ConnectionStringUtil.BU(keyColumn) ? -1 : mapping.s(keyColumn, null));
            while (context.Bd())
            {
              jXu values = new jXu(dzo.Length);
              values.D(dzo.Length);
              if (keyIndex > -1)
              {
                values.V(IdIndex, ((string)(context.cG(keyIndex, 16))));
              }
              values.V(BatchIndex, batch);
              values.V(OperationIndex, operation);
              // Success is read at its column index and cast to bool, and the error columns are
              // cast to string, following the same message rule as the row-list path.
              if (!((bool)(context.cG(successIndex, 3))))
              {
                string errorMessage = ((string)(context.cG(errorMessageIndex, 16)));
                string errorCode = ((string)(context.cG(errorCodeIndex, 16)));
                if (!ConnectionStringUtil.BU(errorMessage))
                {
                  string message = (ConnectionStringUtil.BU(errorCode) ? "FAILED" : (string.Concat(errorCode, (":"), errorMessage)));
                  values.V(MessageIndex, message);
                }
              }
              ChangeRow row = new jYC(new jMI("", new jRt(false, base.t, values, (jXu)null)), true);
              rows.Add(row);
            }
          }
          finally
          {
            // Failures while closing the context are swallowed so that the statement is still
            // released.
            try
            {
              context.BP();
            }
            catch (Exception)
            {
            }
            if (statement != null)
            {
              statement.IG();
            }
          }
        }
      }
      return rows;
    }
    /// <summary>
    /// Returns the name of the first column for which PU is true, among the columns cr returns for
    /// the name's three parts. It returns an empty string when name is null, when no column
    /// qualifies, or when any exception is thrown.
    /// </summary>
    public static string GetResultValue(QualifiedName name, CaO connection)
    {
      string keyColumn = "";
      try
      {
        if (name != null)
        {
          ColumnInfo[] columns = connection.cr(name.m(), name.A(), name.N());
          for (int i = 0; i < columns.Length; i++)
          {
            ColumnInfo column = columns[i];
            if (column.PU())
            {
              keyColumn = column.j();
              break;
            }
          }
        }
      }
      catch (Exception)
      {
      }
      string result = keyColumn;
      return result;
    }
  }
}
