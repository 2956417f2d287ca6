/*
 * Base class for the scripts that read table metadata. Initialize keeps the script as output,
 * reads _connection and _query, and builds settings through ConnectionSettings.Apply; GetTables
 * and GetEntityName read settings and query, so Initialize must run first. GetTables runs yhV with
 * settings and groups the returned entity properties into column records per table. It keeps the
 * result in a static cache keyed by the connectionid setting, which every instance in the process
 * shares until ClearCache is called for that id. GetEntityName takes a TableName from that map,
 * and MapDataType turns an Edm type name into a short type name.
 */
using System;
using rsbdto150P;

namespace dto150P
{
  internal class ExcelServicesScriptBase
   {
     /// <summary>
     /// Outer key is the connection id, inner key the upper-cased table name; every access to it
     /// sits between cacheLock calls.
     /// </summary>
     private static yrt<string, yrt<string, yrP>> cache = new yrt<string, yrt<string, yrP>>();

   /// <summary>
   /// Looks the upper-cased query table up in GetTables and returns the TableName of its first
   /// column, or null when the table is absent or has no columns. Example: query table 'orders'
   /// finds key ORDERS, built from entity OrdersItem, and returns 'Orders'.
   /// </summary>
   public string GetEntityName(yxw script)
     {
       yrP columns = null;
       string tableName = null;
       string table = query.cm("table").ToUpper();

       if (ytj.NX(table))
       {
         throw wyP.K("Core", "The table name is required");
       }

       yrt<string, yrP> tables = this.GetTables(script);
       if (tables.ContainsKey(table))
       {
         columns = tables.s(table);
       }

       if (columns != null && columns.q() > 0)
       {
         yjV column = (yjV)columns.q(0);
         tableName = column.cm("TableName");
       }

       return tableName;
     }

   /// <summary>
   /// Uses the same cacheLock.F and cacheLock.s pairing as the cache update in GetTables, with s in
   /// finally so it runs even if removal throws. After this, the next GetTables call for the id
   /// runs yhV again.
   /// </summary>
   protected internal void ClearCache(string connectionId)
     {
       cacheLock.F();
       try
       {
         cache.d(connectionId);
       }
       finally
       {
         cacheLock.s();
       }
     }

   protected internal yrt<string, yrP> GetTables(yxw script)
     {
       // The key is the connectionid entry placed by ConnectionSettings.Apply during Initialize.
       string connectionId = settings.cm("connectionid");
       cacheLock.L();
       try
       {
         // A cached result returns from inside try, and finally still pairs cacheLock.L with
         // cacheLock.i.
         if (cache.ContainsKey(connectionId))
         {
           return cache.s(connectionId);
         }
       }
       finally
       {
         cacheLock.i();
       }

       // On a miss, yhV runs between the two cacheLock sections, so two callers can both fetch;
       // the later one replaces the earlier entry below.
       yrt<string, yrP> tables = new yrt<string, yrP>();
       yjV[] entities = script.HH(new yhV(), settings);
       foreach (yjV entity in entities)
       {
         string tableName = null;
         yrP columns = new yrP();
         // The count from odata:property_name bounds the index passed to entity.HD for each of the
         // parallel odata:property_ keys.
         int count = entity.cw("odata:property_name");
         string entityName = entity.cm("odata:entityname");
         string schemaNamespace = entity.cm("odata:schemanamespace");

         for (int index = 0; index < count; index++)
         {
           yjV column = script.fc();
           string name = entity.HD("odata:property_name", index);
           string type = entity.HD("odata:property_type", index);
           string values = entity.HD("odata:property_values", index);
           string isKey = entity.HD("odata:property_iskey", index);
           string required = entity.HD("odata:property_required", index);
           string multiselect = entity.HD("odata:property_multiselect", index);
           string isCollection = entity.HD("odata:property_iscollection", index);

           // Only entities whose name ends in 'Item' produce columns; any other entity leaves
           // tableName null and adds no table.
           if (!ytj.NX(entityName) && entityName.EndsWith("Item"))
           {
             // yqw.R is given the range 0 to Length - 4, the part before the four-letter suffix
             // just checked, so OrdersItem gives Orders.
             tableName = yqw.R(entityName, 0, entityName.Length - 4);
             // ListColumnsScript reads these keys back by name, so any rename here must also be
             // made there.
             column.Hz("TableName", tableName);
             column.Hz("EntityName", entityName);
             column.Hz("ColumnName", name);
             column.Hz("ColumnType", type);
             column.Hz("ColumnValues", values);
             column.Hz("ColumnIsKey", isKey);
             column.Hz("ColumnRequied", required);
             column.Hz("SchemaNamespace", schemaNamespace);
             column.Hz("ColumnMultiselect", multiselect);
             column.Hz("ColumnIscollection", isCollection);
             columns.Add(column);
           }

           if (!ytj.NX(tableName))
           {
             // This runs for every property index and hands tables.Y the same columns list under
             // the same upper-cased name each time.
             tables.Y(tableName.ToUpper(), columns);
           }
         }
       }

       cacheLock.F();
       try
       {
         // If another caller stored an entry for this id in the meantime, it is removed and
         // replaced with this result.
         if (cache.ContainsKey(connectionId))
         {
           cache.d(connectionId);
         }

         cache.Y(connectionId, tables);
         return tables;
       }
       finally
       {
         cacheLock.s();
       }
     }

   /// <summary>
   /// Order matters: _connection and _query come from the language.service object, and a new
   /// settings object from script.fc is passed with script.fr() to ytj.Xg. Only after that does
   /// ConnectionSettings.Apply add the connection entries.
   /// </summary>
   protected internal void Initialize(yxw script)
     {
       output = script;
       yPK language = (yPK)script.Iy("language.service");
       connection = language.fD("_connection");
       query = language.fD("_query");
       settings = script.fc();
       ytj.Xg(script.fr(), settings, false);
       ConnectionSettings.Apply(script, settings);
     }

   /// <summary>
   /// Returns null for a type with no Edm part. A qualified name such as Schema.Address.Edm.String
   /// is first cut down to the text from Edm onward. Any Edm type not listed below, Edm.String
   /// included, gives String.
   /// </summary>
   protected internal string MapDataType(string type)
     {
       if (!type.StartsWith("Edm."))
       {
         if (!type.Contains(".Edm."))
         {
           return null;
         }

         type = yqw.R(type, type.IndexOf(".Edm") + 1, type.Length);
       }

       if (type.Equals("Edm.Boolean"))
       {
         return "boolean";
       }
       if (type.Equals("Edm.DateTime") || type.Equals("Edm.DateTimeOffset"))
       {
         return "datetime";
       }
       if (type.Equals("Edm.Time") || type.Equals("Edm.TimeOfDay"))
       {
         return "time";
       }
       if (type.Equals("Edm.Double"))
       {
         return "double";
       }
       if (type.Equals("Edm.Decimal"))
       {
         return "decimal";
       }
       // Byte, SByte, Int16 and Int32 all map to int; only Int64 maps to long.
       if (type.Equals("Edm.Byte") || type.Equals("Edm.SByte") || type.Equals("Edm.Int16") || type.Equals("Edm.Int32"))
       {
         return "int";
       }
       if (type.Equals("Edm.Int64"))
       {
         return "long";
       }
       return "String";
     }

   /// <summary>
   /// Set by Initialize; they stay null until it runs.
   /// </summary>
   protected internal yxw output = null;
   protected internal yjV settings = null;
   protected internal yjV query = null;
   private yjV connection = null;
   private static ytx cacheLock = new ytx();
   }
}
