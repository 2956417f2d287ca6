/*
 * Creates a BigQuery table. It reads the project, dataset and table ids from the context, passes
 * them through EKh.A and uses the three ids it returns. It then checks those ids and the column
 * lists, builds a JSON table resource with a schema and POSTs it. A 409 response is tolerated when
 * IfNotExists is true. On a 403 the error body is parsed with this object as the Eb handler, and
 * its we method turns the error row into an Nb for rateLimitExceeded or a PP otherwise.
 */
using System;

namespace dbo230h
{
  internal class EEC : EKh, RO, Eb
  {
    public string Sp()
    {
      var val = "";
      return val;
    }

    public void ro(hmx context)
    {
      egw = context;
      var DataProjectId = aa.PJ(egw.Cq("DataProjectId"), "");
      var DatasetId = aa.PJ(egw.Cq("DatasetId"), "");
      var TableId = aa.PJ(egw.Cq("TableId"), "");
      var useLegacySQL = aa.Pg(egw.Cq("UseLegacySQL"), true);

      // The values in ids[0..2] replace the ones read from the context before any check runs, so
      // the checks below apply to what EKh.A returns.
      var ids = EKh.A(DataProjectId, DatasetId, TableId, useLegacySQL);

      DataProjectId = ids[0];
      DatasetId = ids[1];
      TableId = ids[2];

      var ExpirationTime = egw.Cq("ExpirationTime");
      var IfNotExists = aa.Pg(context.Cq("IfNotExists"), false);
      if (aa.SZ(DataProjectId))
      {
        throw EKN.E("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.", new object[0]);
      }

      if (aa.SZ(DatasetId))
      {
        throw EKN.E("GoogleBigQueryCore", "Could not determine DatasetId for the operation. Please see the documentation for the DatasetId property.", new object[0]);
      }

      if (aa.SZ(TableId))
      {
        throw new PP("GoogleBigQuery", "TableId required to perform streaming insert");
      }

      // ColumnName and ColumnType must have equal counts of at least one, so two names with three
      // types fail here. ColumnSize, ColumnPrecision and ColumnScale are read at the same indexes
      // but are optional per column.
      var columnNameCount = context.Cf("ColumnName");
      var ColumnTypeCount = context.Cf("ColumnType");
      if (columnNameCount != ColumnTypeCount)
      {
        throw new PP("GoogleBigQuery", "Must have the same number of column names and types");
      }

      if (columnNameCount == 0)
      {
        throw new PP("GoogleBigQuery", "New table must have at least one column");
      }

      if (aa.SZ(TableId))
      {
        throw new PP("GoogleBigQuery", "TableId required to create a table");
      }

      var builder = new EES();
      // The JSON follows BigQuery's table resource: kind bigquery#table, a tableReference with the
      // three ids, an optional expirationTime, then schema.fields.
      builder.Q().d("kind").c("bigquery#table").d("tableReference").Q().d("projectId")
          .c(DataProjectId)
          .d("datasetId").c(DatasetId)
          .d("tableId").c(TableId)
          .R();
      if (!aa.SZ(ExpirationTime))
      {
        builder.d("expirationTime").c(ExpirationTime);
      }

      builder.d("schema").Q().d("fields").G();
      var i = 0;
      // Each column becomes one field object with name and type. maxLength, precision and scale
      // are written only when aa.SZ is false for that column's value.
      while (i < columnNameCount)
      {
        var columnName = context.Dt("ColumnName", i);
        var columnType = context.Dt("ColumnType", i);
        var columnSize = context.Dt("ColumnSize", i);
        var columnPrecision = context.Dt("ColumnPrecision", i);
        var columnScale = context.Dt("ColumnScale", i);
        builder.Q().d("name").c(columnName).d("type").c(columnType);
        if (!aa.SZ(columnSize))
        {
          builder.d("maxLength").c(columnSize);
        }

        if (!aa.SZ(columnPrecision))
        {
          builder.d("precision").c(columnPrecision);
        }

        if (!aa.SZ(columnScale))
        {
          builder.d("scale").c(columnScale);
        }

        builder.R();
        i++;
      }

      builder.F();
      var url = aa.hh(DataProjectId) + "/datasets/" + aa.hh(DatasetId) + "/tables";
      var SubmitUrl = I(url, "application/json");
      var isc = new KE(SubmitUrl);
      var submitResp = new KD();
      var simpleParser = new xh(egw);
      isc.P(builder.ToString());
      isc.X(new EKK());
      try
      {
        submitResp.E(isc, "POST");
      }
      catch (Exception)
      {
        // A 409 is swallowed only when IfNotExists is true, so an existing table still reaches the
        // Success result below. Every other failure is rethrown, and a 403 is rethrown only after
        // its error body has been parsed with this object as the Eb handler.
        if (isc.c() != 409 || !IfNotExists)
        {
          if (isc.c() == 403)
          {
            var Error_Response = submitResp.A();
            simpleParser.s((Eb)this);
            var Error_Mapping = new KKq();
            Error_Mapping.k("/json/error/message", "message");
            Error_Mapping.k("/json/error/errors[0]/reason", "reason");
            simpleParser.Q(Error_Mapping);
            simpleParser.V(Error_Response, Error_Mapping, "/json/error", true);
            throw;
          }

          throw;
        }
      }
      finally
      {
        isc.F();
      }

      context.Dx("Success", "True");
      context.ap();
    }

    /// <summary>
    /// Takes an error row with the reason and message columns mapped above. rateLimitExceeded
    /// becomes an Nb and any other reason a PP, both carrying the message.
    /// </summary>
    public void we(hmx errorRow)
    {
      var row = errorRow.au();
      var reason = row.Ca("reason");
      var message = row.Ca("message");
      if (reason.Equals("rateLimitExceeded"))
      {
        throw new Nb("BigQuery", message);
      }

      throw new PP("BigQuery", message);
    }

    public void wL(SlR<Kqf> rows)
    {
    }
  }
}
