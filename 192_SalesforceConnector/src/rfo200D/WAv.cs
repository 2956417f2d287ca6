/*
 * Writes a .rsd schema file for a table, either from the object's own metadata or from a custom
 * SOQL query. HM builds the file path from Ol() and TableName. Without SOQL, WriteTableSchema
 * renders the table and its columns. With SOQL, HM finds the source table name, and
 * WriteQuerySchema runs the query limited to one row with this object as the callback. MN then
 * collects column names and alias pairs, and WriteQuerySchema builds the script from them.
 */
using System;
using System.Collections;

namespace rfo200D {
  class WAv : WAg, jM, Nt {

    public void HM(fRY context) {
      L(context); 

      if (base.e is Yg) {
        ((Yg)base.e).R(context.eq("ConstraintType"), "CreateSchema");
      }

      string tableName = context.eq("TableName");
      string query = context.eq("SOQL");

      string fileName = ((Yg) base.e).Ol();
      if (Dz.CT(tableName))
		    throw WSj.X("300", "The attribute {0} is required by {1}.", "TableName", "CreateSchema");
      // fLC.I() is appended only when it is missing. For a folder schemas and TableName Accounts,
      // the path is schemas, then fLC.I(), then Accounts.rsd.
      if(!fileName.EndsWith(fLC.I()))
        fileName += fLC.I();
      fileName = fileName + tableName + ".rsd";
      
      if(query==null || query.Equals("")) { //no custom SOQL query, get schema from the Salesforce object.
        try {
        this.WriteTableSchema(context,fileName,tableName);
        } catch(Exception ex) {
          throw new gS("CreateSchema", Dz.GY(ex));
        }
      } else {
        //use the supplied select statement.
        string originalTableName=null;
              
        Xtz statement = Xtz.E(query);  
        // The parsed table is used only when statement.t is null and s() yields a table. Otherwise
        // GetTableName scans the text, and any failure there becomes DS.
        bool parseTableName = true;
        if(statement.t == null) {
          XRW table = statement.s();
          if(table!=null) {
            originalTableName = table.I();
            parseTableName = false;
          }
        }
        if(parseTableName) {
        try {
          originalTableName = this.GetTableName(query);
        } catch(Exception ex) {
          throw new DS(ex);
        }
        }
        this.WriteQuerySchema(context,tableName,query, fileName,originalTableName);
      }
    }
    private string GetTableName(string query)
    {
      XRL reader = new XRL(query);
      reader.L("SELECT");//ex. SELECT x,y,z FROM a
      
      bool found=false;
      // Reads tokens until one equals FROM while neither reader.F() nor reader.g() matches a comma
      // or a dot. It then returns the G of the following token, so SELECT Id, Name FROM Account
      // gives Account.
      while(!found) {
        XRv token = reader.W();
        found = (!reader.F().D(",") && !reader.F().D(".") 
              && !reader.g().D(".") && !reader.g().D(",")
              && token.D("FROM"));
      }
      return reader.W().G;
    }
    private void WriteQuerySchema(fRY context, string tableName, string query, string fileName, string originalTableName)
    {
	  if(Dz.CT(fileName))
		  throw new DS("Please set the Location connection string property. The Location is the folder where schema files are created; it must be specified to define new schemas.");

      // LastIndexOf takes the last occurrence of limit anywhere in the lowercased text, and only a
      // position above 0 cuts the query there. SELECT Id FROM Lead LIMIT 50 is sent as the text
      // before LIMIT followed by LIMIT 1.
      int limitIndex = query.ToLower().LastIndexOf("limit");
      crh.bu("query", limitIndex > 0 ? fjR.g(query, 0, limitIndex) + " LIMIT 1" : query + " LIMIT 1");
      // crf is emptied and the one-row query runs with this object as the callback, so MN fills
      // columnNames.
      crf.Clear();
      ((fRv)context).qy((jM)new WSU(), crh, (Nt)this);
      if(columnNames.W() < 1)
        throw new gS("500", "No results returned. Cannot build schema file.");

      string description = context.eq("TableDescription");
      if(description == null || description.Equals(""))
        description = "A view for a predefined SOQL query.";

      fjL script = new fjL();
      script.dV("<api:script xmlns:api='http://apiscript.com/ns?v1'>\n\n");
      script.dV("  <api:info title='").dV(tableName).dV("' other:version='").dV("20").dV("' desc='").dV(System.Security.SecurityElement.Escape(description)).dV("'>\n");
      script.dV("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
      // Every column gets the same vR.Y(16, 2000, 0, 0) attributes. rows@next in any case is
      // skipped here and declared as an input below.
      for(int i = 0; i < columnNames.W(); i++) {
        string column = columnNames.T(i);
        if(!column.ToLower().Equals("rows@next"))
          script.dV("    <attr name='").dV(Dz.gR(column, false, true)).dV("'").dV(vR.Y(16, 2000, 0, 0)).dV("/>\n");
      }
      script.dV("\n    <input name='rows@next' xs:type='string' desc='This is a system column used to page through the results in Salesforce.'/>\n");
      script.dV("  </api:info>\n\n");
      script.dV("  <api:set attr='BatchSize' value='500'/>\n");
      script.dV("  <api:set attr='Query' value='").dV(Dz.XI(query)).dV("'/>\n");
      // These lines appear only when MN recorded slash names or a source table name was found.
      if(aliasMapping.L() > 0)
        script.dV("  <api:set attr='AliasMapping' value='").dV(aliasMapping).dV("'/>\n");
      if(originalTableName != null)
        script.dV("  <api:set attr='OriginalTableName' value='").dV(originalTableName).dV("'/>\n");
      script.dV("\n");
      script.dV("  <api:script method=\"GET\">\n");
      script.dV("    <api:call op=\"salesforceadoSelect\">\n");
      script.dV("      <api:push />\n");
      script.dV("    </api:call>\n");
      script.dV("  </api:script>\n\n");
      script.dV("</api:script>");

      string data = script.ToString();
      Dz.L(context, Dz.GJ(data), fileName, false);
	    context.Mr("result", "success");
	    context.Mr("schemafile", fileName);
	    context.Mc("Schema: " + tableName + ".rsd", "The schema " + fileName + " was created.");
    }
    private void WriteTableSchema(fRY context, string fileName, string tableName)
    {
      tL connection = (tL)context.ek("connection");
      XeS table = vR.T(context, tableName, false);
      
      XjU[] columns = vR.D(connection, tableName);
      XjU[] otherColumns = new XjU[columns.Length];
      string[] keys = table.Sl();
      fjX other = new fjX();
      // Keys not starting with rss: in any case are copied under an OTHER: prefix, for example
      // label becomes OTHER:label. The table is rebuilt with these keys.
      foreach(string key in keys) {
        if(!key.ToLower().StartsWith("rss:"))
          other.X("OTHER:" + key, table.ky(key));
      }
      table = new XeS(table.I(), table.R(), table.Y(), table.F(), table.E(), table.g(), table.o(), XjB.K(null, other));
      int index=0;
      // Each column is rebuilt the same way, keeping the order that vR.D returned.
      foreach(XjU column in columns) {
        other = new fjX();
        string[] columnKeys = column.Sl(); 
        for (int j = 0; j < columnKeys.Length; j++) { 
          if (!columnKeys[j].ToLower().StartsWith("rss:")) 
            other.X("OTHER:" + columnKeys[j], column.ky(columnKeys[j])); 
        }
       otherColumns[index++]=new XjU(column, (System.Collections.Hashtable)other) ;
      }
      string data = vR.r(table, otherColumns, (string)null, (string)null, (string)null, (string)null, (string)null, false);

      Dz.P(context, data, fileName, false);

	    context.Mr("result", "success");
	    context.Mr("schemafile", fileName);
	    context.Mc("Schema: " + tableName+".rsd", "The schema " + fileName + " was created.");
    }

    public string HP() {
      string result = null;
      return result;
    }

    public void MN(fYC item) {
      fRi record = ((fYN)(object)item).X();
      string[] names = Dz.CC(record.I());
      foreach(string name in names) {
        string column = name;
        // Names ending in querylocator, totalrecords, done or _size are dropped.
        if (!column.EndsWith("querylocator") && !column.EndsWith("totalrecords") && !column.EndsWith("done") && !column.EndsWith("_size")) {
          if (column.ToLower().Contains("_records_")) {
            // For Contacts_records_LastName, position is 8, so the kept pieces are cut at 9 and at
            // 17.
            int position = column.IndexOf("_records_");
            columnNames.Add(fjR.g(column, 0, position+1) + fjR.X(column, position+"_records_".Length));
          }
          else {
            if (column.Contains("/")) {
              String original = column;
              // The name before and after Dz.gv is recorded as original=new; so the schema can
              // carry it as AliasMapping.
              column = Dz.gv(column, "/", ".");
              aliasMapping.dV(original).dV("=").dV(column).dV(";");
            }
            // With crk set, a name ending in __c is cut at Length-3, for example at 5 for
            // Score__c.
            columnNames.Add((crk && column.EndsWith("__c")) ? fjR.g(column, 0, column.Length-3) : column);
          }
        }
      }
	}

    /// <summary>
    /// These grow across MN calls and are read by WriteQuerySchema after the query runs.
    /// </summary>
    private fLo<String> columnNames = new fLo<String>();
    private fjL aliasMapping = new fjL();
  }
}
