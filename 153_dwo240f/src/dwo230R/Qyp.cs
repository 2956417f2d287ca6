/*
 * Produces column metadata for a CSV table. Exec builds a QKN parser and type-detection settings,
 * then fills cell_def_names in one of three ways chosen by TypeDetectionScheme: names from a
 * one-row scan, generated Col names, or names gathered by the yK inferrer. HandleColumnsOnly
 * either replays stored column items directly or reads rows through RetrieveFieldsFromCsv.
 * HandleColumnsAndSchema then pushes one output item per name, asking the inferrer for a type only
 * under RowScan.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelmeTro;

namespace dwo230R {
/// <summary>
/// Retrieves a list of available table columns with Schema attributes.
/// </summary>
internal class Qyp:RSBOperation {
    /// <summary>
    /// Created only in the last branch of Exec, so it stays null under None and ColumnCount.
    /// HandleColumnsAndSchema calls it only for RowScan, which falls into that branch.
    /// </summary>
    private yK inferrer;
    private QKN parser;
    private BmU<String> cell_def_names = new BmU<String> ();
    /// <summary>
    /// Set under the None scheme; it makes RetrieveFieldsFromCsv read a single row and collect
    /// names instead of feeding the inferrer.
    /// </summary>
    private bool names_only=false;
    private String typeDetectionScheme;

    public void Exec(RSBContext context) {
        parser = QKN.E(context, context.GetInputItem(), ((sG)context.GetObject("connection")).Js());
        yh settings=new yh();
        settings.F(context.GetInput("ignoreTypes"));
        string dateFormat=context.GetInput("PreferredDateFormats");
        // The date and time format lists are split on ";" and replace the settings only when KK.aG
        // does not hold for the input.
        if(!KK.aG(dateFormat))
          settings.auk=KK.mV(dateFormat,true,";");
        string timeFormat=context.GetInput("PreferredTimeFormats");
        if(!KK.aG(timeFormat))
          settings.aul = KK.mV(timeFormat,true,";");
        string culture=context.GetInput("culture");
        if(!KK.aG(culture))
          settings.P=culture;
        typeDetectionScheme = context.GetInput("TypeDetectionScheme");
        if(KK.Rd(KK.Rx(typeDetectionScheme,"RowScan"),"None")) {
            this.names_only = true;
            HandleColumnsOnly(context);
        }else{
            // The column count is read through KS.Rs with 10 and yields names from Col0 upward.
            // For example, 3 gives Col0, Col1 and Col2, after which PostProcessRows may add
            // _ResourceURI and RowNumber.
            if(KK.Rd(KK.Rx(typeDetectionScheme,"RowScan"),"ColumnCount")){
                int _colCount=KK.Rs(context.GetInput("ColumnCount"),10);
                for(int i=0;i<_colCount;i++)
                  cell_def_names.Add("Col"+i);
                PostProcessRows();
            }else{
                    inferrer= new yK(settings);
                    HandleColumnsOnly(context);
                    // The inferrer's names replace cell_def_names after HandleColumnsOnly has fed
                    // it every scanned value.
                    cell_def_names = inferrer.k();
            }
        }
        this.HandleColumnsAndSchema(context, cell_def_names, context.GetInput("tablename"));
    }
    /// <summary>
    /// Adds the resource and row number columns if applicable.
    /// </summary>
    private void PostProcessRows () {
      // Only the ColumnCount branch calls this, so these names come after the generated Col names.
      if(parser.e)
        cell_def_names.Add ("_ResourceURI");
      if(parser.R)
        cell_def_names.Add ("RowNumber");
    }
    /// <summary>
    /// Retrieves the columns, either from the stored column items or from the CSV data.
    /// </summary>
    /// <param name="context"></param>
    private void HandleColumnsOnly (RSBContext context) {
      // Fails with a ListColumns error when KK.Rn holds for the parser's A, before any rows are
      // read.
      if(KK.Rn(parser.A)){
        throw Zj.J("ListColumns","A table could not be found that matches {0}.", new object[] { context.GetInput("tablename") });
      }
      if(this.parser.dvu!=null && this.parser.dvu.M().hK()>0){
        BmU<RSBItem> items = this.parser.dvu.M();
        sG connection = (sG)context.GetObject("connection");
        using (jNh<RSBItem> iterator = items.M()) {
          while (iterator.MoveNext()) {
            RSBItem item = iterator.Current;
            RSBItem outputItem = context.GetOutputItem();
            // Clearing first stops attributes of the previous stored item from carrying over. The
            // four attributes set after the copy override any stored values with the same names.
            outputItem.ClearAttrs("*");
            String[] attrs = item.ListAttrs();
            for (int it = 0; it < attrs.Length; it++) {
              String attr = attrs[it];
              outputItem.SetAttr(attr, item.GetAttr(attr));
            }
            outputItem.SetAttr("TableName",context.GetInput("TableName"));
            outputItem.SetAttr("BaseSchemaName",connection.Os());
            outputItem.SetAttr("BaseCatalogName",connection.Ou());
            outputItem.SetAttr("other:uri",this.parser.A);
            context.PushItem();
          }
        }
      }else{
        RetrieveFieldsFromCsv(context, new QKj());
      }
    }
    /// <summary>
    /// Attempts to detect columns in the CSV data.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="operation"></param>
    private void RetrieveFieldsFromCsv(RSBContext context, QKj operation) {
      RSBItem query_item = context.CreateItem();

      KK.BU(context.GetInputItem(), query_item, false);

      query_item.SetAttr("pushempty", "true");

      // The limit is the parser's r when it is positive and names_only is off, and 1 when
      // names_only is on; otherwise no limit is set. pushempty is always "true".
      if(this.parser.r > 0 && !names_only)
        query_item.SetAttr("limit", "" + this.parser.r);
      else if( names_only )
        query_item.SetAttr("limit", "1");

      RSBItem[] col_items = context.GetFeed(operation, query_item);

      for(int i = 0; i < col_items.Length; i++) {
        RSBItem row = col_items[i];
        // For each value position z, the key index is searched for the name mapped to z, so names
        // reach the inferrer or cell_def_names in value order. For example, keys {b:1, a:0} give
        // a, then b.
        for(int z = 0; z < row.GetValues().Count; z++) {
          ICollection keyCollection = row.GetKeyIndex().Keys;
          foreach (String name in keyCollection) {
            int index = (int) row.GetKeyIndex()[name];
            if (index == z) {
              if (!names_only)
                inferrer.F(name, (String)row.GetValues()[index]);
              else
                cell_def_names.Add(name);
            }
          }
        }
      }
    }
    /// <summary>
    /// Gets columns in the file and emits them as output
    /// </summary>
    /// <param name="context">The RSBContext to be sent.</param>
    /// <param name="cell_def_names">The fields output by the system (either row headers or inferred columns)</param>
    /// <param name="inputTableName">The name of the table the columns belong to.</param>
    private void HandleColumnsAndSchema(RSBContext context, BmU<String> cell_def_names, String inputTableName) {
      // out_schema holds only for RowScan, the one scheme in which the inferrer exists.
      bool out_schema = KK.Rd(KK.Rx(typeDetectionScheme, "RowScan"), "RowScan");
      bool requireResourceColumn = KK.Rk(context.GetInput("IncludeResourceColumns"), false);
      sG connection = (sG)context.GetObject("connection");
      String tableSchema = KK.Rx(context.GetInput("SchemaName"), connection.Os());
      using (jNh<String> iterator = cell_def_names.M()) {
        while (iterator.MoveNext()) {
          String name = iterator.Current;
          // Names for which KK.aG holds produce no output item.
          if (KK.aG(name))
            continue;
          context.GetOutputItem().ClearAttrs("*");
          // ColumnName goes through KK.ax when the parser's V is set, while other:internalname
          // keeps the raw name.
          String displayName = this.parser.V ? KK.ax(name): name;
          context.SetOutput("ColumnName", displayName);
          context.SetOutput("TableName", inputTableName);
          context.SetOutput("BaseSchemaName", tableSchema);
          context.SetOutput("BaseCatalogName", connection.Ou());
          // Only the RowNumber column is marked as a key.
          context.SetOutput("IsKey", KK.Rd(name, "RowNumber")? "true" : "false");
          String type = out_schema? inferrer.E(name) : "string";
          // "unknown" is reported as string and "currency" as decimal; other inferred types pass
          // through unchanged.
          if(KK.Rd(type, "unknown"))
            type = "string";
          if(KK.Rd(type, "currency"))
            type = "decimal";
          context.SetOutput("DataTypeName", type);
          context.SetOutput("Description", "null");
          context.SetOutput("other:uri", context.GetInput("other:uri"));
          context.SetOutput("other:internalname", name);
          // _ResourceURI is flagged as a read-only, optional schema column only when
          // IncludeResourceColumns is set.
          bool resourceColumn=requireResourceColumn && KK.Rd("_ResourceURI", name);
          if(resourceColumn) {
            context.SetOutput("@isschema", "true");
            context.SetOutput("Required", "false");
            context.SetOutput("IsReadOnly", "true");
            context.SetOutput("Description", "The URI of the CSV Resource.");
          }
          context.PushItem();
        }
      }
    }

    public string Info() {
        string data = null;
        return data;
    }
}
}
