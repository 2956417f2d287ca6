/*
 * Fetches a BigQuery table resource with view=basic after resolving and checking the ids. It maps
 * the table's kind, etag, type, description, partitioning, primary key columns and foreign keys to
 * result columns. The GET has no catch, so request failures propagate once finally has released
 * the request.
 */
namespace dbo230h
{
  internal class EEf : EKh, RO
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

      var ids = EKh.A(DataProjectId, DatasetId, TableId, useLegacySQL);

      DataProjectId = ids[0];
      DatasetId = ids[1];
      TableId = ids[2];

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
        throw new PP("GoogleBigQuery", "TableId required to get table schema");
      }

      var Table = "";
      var url = aa.hh(DataProjectId) + "/datasets/" + aa.hh(DatasetId) + "/tables/" + aa.hh(TableId) + "?view=basic";
      var submitUrl = I(url, (string)null);
      var isc = new KE(submitUrl);
      var submitResp = new KD();

      try
      {
        Table = submitResp.E(isc, "GET");
      }
      finally
      {
        isc.F();
      }

      var simpleParser = new xh(egw);
      var submitRespMapping = new KKq();
      submitRespMapping.k("/json/kind", "Table_Kind");
      submitRespMapping.k("/json/etag", "Table_Etag");
      submitRespMapping.k("/json/type", "Table_Type");
      submitRespMapping.k("/json/description", "TableDescription");
      // Table_IsLegacyView is taken from view.useLegacySql, so it has a value only when the
      // response carries a view object.
      submitRespMapping.k("/json/view/useLegacySql", "Table_IsLegacyView");
      submitRespMapping.k("/json/requirePartitionFilter", "FilterRequired");
      submitRespMapping.k("/json/timePartitioning/field", "TimePartitionField");
      submitRespMapping.k("/json/timePartitioning/type", "TimePartitionType");
      submitRespMapping.k("/json/rangePartitioning/field", "RangePartitionField");
      submitRespMapping.k("/json/rangePartitioning/range/start", "RangePartitionStart");
      submitRespMapping.k("/json/rangePartitioning/range/end", "RangePartitionEnd");
      submitRespMapping.k("/json/rangePartitioning/range/interval", "RangePartitionInterval");
      submitRespMapping.k("/json/tableConstraints/primaryKey/columns", "PrimaryKeyCols");
      // Each foreign key's referenced table is mapped on the main mapping. The referencing and
      // referenced column pairs go on this sub-mapping, which is handed to the parser through Q.
      var foreignKeysSubMapping = new KKq();
      submitRespMapping.k("/json/tableConstraints/foreignKeys/referencedTable/projectId", "ForeignKeyRefTableProjectId");
      submitRespMapping.k("/json/tableConstraints/foreignKeys/referencedTable/datasetId", "ForeignKeyRefTableDatasetId");
      submitRespMapping.k("/json/tableConstraints/foreignKeys/referencedTable/tableId", "ForeignKeyRefTableTableId");
      foreignKeysSubMapping.k("/json/tableConstraints/foreignKeys/columnReferences/referencingColumn", "ForeignKeyColumnRefsReferencing");
      foreignKeysSubMapping.k("/json/tableConstraints/foreignKeys/columnReferences/referencedColumn", "ForeignKeyColumnRefsReferenced");
      simpleParser.Q(foreignKeysSubMapping);
      // The nested path list names schema.fields and tableConstraints.foreignKeys. It is passed to
      // the parser together with the raw response and the main mapping.
      var NestedPathFilter = new SlR<string>();
      NestedPathFilter.Add("/json/schema/fields");
      NestedPathFilter.Add("/json/tableConstraints/foreignKeys");
      simpleParser.p(Table, submitRespMapping, NestedPathFilter, true);
    }
  }
}
