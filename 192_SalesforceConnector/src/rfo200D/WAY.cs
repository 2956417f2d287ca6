/*
 * Generates a schema file for a report. HM runs WRR with this object as the callback, so MN
 * receives one row per report column and appends an attr line and the column name. HM then checks
 * the output folder, the report name and the collected columns, fills the script template with
 * them, and writes fileName.
 */
using System;



namespace rfo200D {
  class WAY : WAg, jM, Nt {
    private fjL columnDefinitions = new fjL();

    private fjL columnNames = new fjL();
    /// <summary>
    /// Positions of the columnname and datatype values. They are looked up on the first MN call and
    /// reused for every later row.
    /// </summary>
    private int columnNameIndex=-1;
    private int dataTypeIndex=-1;
    
    public string HP() {
      string result = null;
      return result;
    }

    public void HM(fRY context) {
      L(context); 
      Dz.gE(context.dH(), crh, false);

	    if (base.e is Yg) {
  	      ((Yg)base.e).R(context.eq("ConstraintType"), "UploadDocument");
	    }

      crh.bu("connectionobject", base.y);
      crh.bu("creatingschema", "true");

      ((fRv)context).qy((jM)new WRR(), crh, (Nt)this);
      
      // The Yg cast runs only when outputfolder fails the check. In that case a connection object
      // that is not a Yg throws InvalidCastException.
      string outputFolder = Dz.CT(crg.eq("outputfolder")) ? ((Yg)base.e).Ol() : crg.eq("outputfolder");

      string reportName = crg.eq("reportname");
      string description = crg.eq("description") == null ? "" : crg.eq("description");
      
      string reportId = crg.eq("reportid");

	    if (Dz.CT(outputFolder))
        throw WSj.X("CreateReportSchemaException", "An output folder was not specified. If the OutputFolder input is not set, the Location connection property will be used.");

	    if (Dz.CT(reportName))
        throw WSj.X("CreateReportSchemaException", "The table name is null or empty.");

      string fileName = Dz.C(outputFolder, reportName + ".rsd");
      
	    // columnDefinitions is filled by MN during the WRR call above, so this check has to follow
	    // that call.
	    if(columnDefinitions.L()==0) throw new gS("SalesforceError", "No columns found for report ["+ reportName + "].");

      try {
        // Slots {0} to {5} take reportName, description, the fixed 20, the attr lines, reportId
        // and the comma-ended name list.
        Dz.L(crg, Dz.GJ(Dz.hX("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\r\n  <api:info title=\"{0}\"    desc=\"{1}\" other:version=\"{2}\">\r\n\r\n    <!-- Column definitions -->\r\n{3}\r\n    <input  name='ReportFilter' desc='Filter in the form of SQL condition (EX: WHERE CREATE_DATE&gt;&quot;2015-01-01&quot;). Used to sort and get specific rows.'/>\r\n  </api:info>\r\n\r\n  <api:set attr=\"reportid\" value=\"{4}\" />\r\n  <api:set attr=\"operationname\" value=\"salesforceGetCustomReport\" />\r\n  <api:set attr=\"allcolumns\" value=\"{5}\" />\r\n  <api:set attr=\"UseReportAPI\" value=\"true\" />\r\n\r\n  <api:script method=\"GET\">\r\n    <api:call op=\"salesforceadoExecuteOperation\" output=\"out\">\r\n      <api:push item=\"out\" />\r\n    </api:call>\r\n  </api:script>\r\n\r\n</api:script>", new string[] {reportName, description, "20", columnDefinitions.ToString(), reportId, columnNames.ToString()})), fileName, false);
      }
      catch (gS ex) {
        // Only gS failures are rewrapped as CreateReportSchemaException. Other exceptions pass
        // through unchanged.
        throw WSj.X("CreateReportSchemaException", "An error occurred when writing to the file: {0}", Dz.GY(ex));
      }
	  }

    public void MN(fYC item) {
      if (columnNameIndex == -1 || dataTypeIndex == -1) {
        columnNameIndex = item.eO("columnname");
        dataTypeIndex = item.eO("datatype");
      }
      String columnName = item.eu(columnNameIndex);
      String dataType = item.eu(dataTypeIndex);
      String internalName = item.eu("internalName");
      // ze.J turns the data type into a code. Elements 0 to 2 of ze.n's result feed vR.Y for slot
      // {2}.
      int typeCode = ze.J(dataType);
      int[] sizes = ze.n(base.e, typeCode, null, null, false);
      // A null internalName leaves slot {3} empty, so the attribute is emitted only when the item
      // carries one.
      columnDefinitions.dV(Dz.hX("    <attr  name=\"{0}\"  xs:type=\"{1}\" {2}  readonly=\"true\"  required=\"false\" {3} />\r\n", new string[] {Dz.gR(columnName, false, true), dataType, vR.Y(typeCode, sizes[0], sizes[1], sizes[2]), internalName == null ? "" : "other:internalName=\""+internalName+"\"" }));
      // Each name is followed by a comma, so columns A and B give A,B, with a trailing comma.
      columnNames.dV(columnName).dV(",");
    }
  }
}
