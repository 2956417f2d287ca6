/*
 * Holds two small helpers. CountBigRewriter spots count_big operands and rebuilds them as COUNT
 * with the same four parts. BulkOperationSelector reports which bulk operations a table supports,
 * based on the connection settings and its first table definition.
 */
using System;

namespace App.Counters {
internal sealed class CountBigRewriter : Slb {
   /// <summary>
   /// Casts without checking, so call IsCountBig first; any other ColumnRef throws
   /// InvalidCastException here.
   /// </summary>
   public ColumnValue Rewrite(ColumnRef src) {
      ExpressionOperand operand = (ExpressionOperand) src;
      ColumnValue retVal = new ExpressionOperand("COUNT", operand.N(), operand.L(), operand.j(), operand.F());
      return retVal;
   }
   public bool IsCountBig(ColumnRef src) {
      bool retVal = src is ExpressionOperand && KeywordValidator.tw(src.y(), "count_big");
      return retVal;
   }
}

internal sealed class BulkOperationSelector : Zh, IColumnSource {
   private ConnectionSettings2 settings;
   public void SetContext(ConnectionSettings2 pl) { this.settings = pl; }
   public ConnectionSettings2 GetContext() { ConnectionSettings2 retVal = this.settings; return retVal; }
   /// <summary>
   /// Falls back to DefaultOperations when NewChildJoinsMode is off, when no table matches, when ji
   /// reports the first table's flavor field, or when any step throws. Only the remaining case
   /// returns ChildJoinOperations.
   /// </summary>
   public string[] GetBulkOperations(string catalog, string schema, string table) {
      bool k = KeywordValidator.tJ(this.settings.hi("NewChildJoinsMode"), false);
      if (k == false) { return DefaultOperations; }
      bool isAnalytics = KeywordValidator.tw(this.settings.hi("CouchbaseService"), "Analytics");
      EntityDefinition[] tables = null;
      try {
         tables = this.settings.Ph(catalog, schema, table);
         if (tables.Length == 0) { return DefaultOperations; }
         SchemaRegistry registry = new SchemaRegistry(isAnalytics, this.settings.hi());
         registry.RegisterTableInfo(tables[0]);
         if (KeywordValidator.ji(registry.GetFlavorField(tables[0].F()))) { return DefaultOperations; }
         return ChildJoinOperations;
      }
      catch (Exception) { return DefaultOperations; }
   }
   /// <summary>
   /// Static arrays returned as they are, so every caller shares the same instances.
   /// </summary>
   private static string[] DefaultOperations;
   private static string[] ChildJoinOperations;
   static BulkOperationSelector() {
      string[] reqOpTmp = {"BULK_INSERT", "BULK_UPSERT"};
      DefaultOperations = reqOpTmp;
      string[] childOpTmp = {"BULK_INSERT", "BULK_DELETE"};
      ChildJoinOperations = childOpTmp;
   }
}
}
