/*
 * Runs a remote function call and turns its results into rows on m2. xy connects through the base
 * class, names and initializes the function, and copies param:* values and the
 * InputTableName/InputTableRow entries into function fields and table rows. It then records the
 * output parameters, tables and hash keys that were asked for, and calls Regulate. With PushType
 * View or FunctionModule, rows are built after the call from the client's tables and output
 * parameters. With Iterate, table parsing is turned off and the callbacks fill the shared row
 * buffer cur while Regulate runs, limited to that window by the logging flag. Errors caught inside
 * callbacks are held in errVal and thrown after rows are pushed.
 */
using System;
using System.Text;

using evdefen.merge;

namespace evdefen.merge {
  class EvdeFenODBCmSAPERPFunctionBase: EvdeFenODBCmSAPERPConnectionBase, evdefen.merge.CCall {
    /// <summary>
    /// Kept so structureCallback can add rows to the same m2 while Regulate runs.
    /// </summary>
    private evdefen.merge.PiJ myM2;
    /// <summary>
    /// Holds the first error caught in a callback; once set, both data callbacks do nothing.
    /// </summary>
    private EvdeFenOdbcException errVal = null;
    /// <summary>
    /// Lower-cased names; empty means no filter in FunctionModule mode.
    /// </summary>
    private PiF<String> requestOutParams = new PiF<String>();
    /// <summary>
    /// Only added to by xy, never cleared; empty means every table.
    /// </summary>
    private OrderedSet<String> outTables = new OrderedSet<String>();
    private bool includeOutParams = true;
    private bool dataContained = false;
    /// <summary>
    /// Set when a structure ends after data; the row is added by the next structure callback or at
    /// the end of xy.
    /// </summary>
    private bool dataNewRow = false;
    /// <summary>
    /// True only while Regulate runs, so callbacks outside the call are ignored.
    /// </summary>
    private bool logging = false;
    private String pushType = "View";
    /// <summary>
    /// Output parameters are numbered first and hash keys after them, from 0: two output params A
    /// and B plus one hash key T_F give A=0, B=1, T_F=2.
    /// </summary>
    private NameIndex params_output_names = new NameIndex();
    /// <summary>
    /// One slot per column of params_output_names, each initially null.
    /// </summary>
    private PiF cur = null;

    /// <summary>
    /// Always returns an empty string.
    /// </summary>
    public String dt() {
      String dummy = "";

      return dummy;
    }
    public void xy(evdefen.merge.PiJ m2) {
      string[] sNames;
      string toks;
      int i;
      string key;
      string value;
      int nIndex;
      int iFields;
      int nRow;
      int nPtrCount = 0;

      try {
        try {
          myM2 = m2;
          PxC.p(m2, "Function");

          // EXECUTE
          Connect(m2);

          // Initialize the function
          myOb.SetName(m2.sz("Function"));
          myOb.InitializeFunction();
      
          // Uses the charset that Connect has just set, so it must come after Connect.
          myOb.Config("Charset=" + strCharacterSet);

          // Collect input parameters
          sNames = m2.Qn().Rs("param:*");
          if(sNames != null && sNames.Length > 0) {
            for(i = 0; i < sNames.Length; i++) {
              // Strips "param:", so "param:matnr" gives "matnr"; only the field name is
              // lower-cased, so the suffix matches only if already lower-case.
              toks = sNames[i].Substring("param".Length+1);
              key= sNames[i];
              value = m2.sz(key);

              // Iterate through each function field/param and assign correct value.
              iFields = myOb.GetFunctionFieldsCount();
              for(int x = 0; x < iFields; x++) {
                FunctionFieldsRecord functionField = myOb.GetFunctionField(x);
                // There is no break, so every field with a matching name gets the value.
                if(functionField.GetFieldName().ToLower().Equals(toks)) {

                  // Convert if required (for text)
                  if(LTk.Uz(strCharacterSet)) {
                    byte[] vrbResult = System.Text.Encoding.Default.GetBytes(value);
                    functionField.SetParameter(vrbResult, vrbResult.Length, strCharacterSet);                
                  } else {
                    byte[] vrbResult = LTk.Pe(value, strCharacterSet);
                    functionField.SetParameter(vrbResult, vrbResult.Length, strCharacterSet);
                  }
                }
              }
            }
          }


          // Check for the InputTables and set the correct row(s) values.
          if(m2.su("InputTableName") > 0) {
            // Only the counts of InputTableName and InputTableRow are compared.
            if(m2.su("InputTableName") != m2.su("InputTableRow")) {
              throw new EvdeFenOdbcException("Function Call", "An equal number of input values for the table names, table columns, table values, and table rows must be specified.");
            }
            for(int j = 0; j < m2.su("InputTableName");j++) {
              toks = m2.dF("InputTableName", j);
              nIndex = LTk.UM(m2.dF("InputTableRow", j));
              nRow = nIndex;

              // Go through the table array and find the name.
              for(int jj = 0; jj < myOb.GetCountTables(); jj++) {
                myOb.SetTableIndex(jj);
                if(LTk.UM(toks, myOb.GetTableName())) {
                  PiF ll = myOb.GetFunctionFields();

                  // Find field name and assign value.
                  for(int l = 0; l < ll.Size(); l++) {
                    key = ((FieldsRecord)ll.Get(l)).GetFieldName();

                    // Full name of the field, using [Table]_[Field]_[Row], that was used in the connection info.
                    String[] sTmp = new String[3];
                    sTmp[0] = toks;
                    sTmp[1] = key;
                    sTmp[2] = Convert.ToString(nIndex);

                    String customField = PxC.join(sTmp, '_');

                    // Check to identify if it exists in the connection info string.
                    if(m2.su(customField) > 0) {
                      // A row index at or past the current count grows the table by one row and
                      // uses that last row. With 2 rows and index 5, the count becomes 3 and nRow
                      // becomes 2. Later fields of the same entry reuse that row.
                      if(nRow >= myOb.GetCountTableRows()) {
                        myOb.SetCountTableRows(myOb.GetCountTableRows() + 1);
                        nRow = myOb.GetCountTableRows() - 1;
                      }

                      myOb.SetTableArrayRow(nRow);
                      // Fields are fetched again after the row is selected so the value lands in
                      // that row.
                      FieldsRecord tableField = (FieldsRecord)myOb.GetFunctionFields().Get(l);
                      tableField.SetValue(m2.sz(customField));
                    }
                  }
                  // Only the first matching table is filled.
                  break;
                }
              }
            }
          }    

      
          // Collect output parameters
          requestOutParams = new PiF<String>();

          string[] pOut = new string[0];
          includeOutParams = true;
          // With no OutputParams, pOut stays empty but includeOutParams stays true, so
          // FunctionModule emits every output. Iterate matches nothing, since params_output_names
          // then holds only hash keys.
          if(!LTk.Uz(m2.sz("OutputParams")) && LTk.UM(m2.sz("OutputParams"), "PushNone") == false) {
            pOut = LTk.Po(m2.sz("OutputParams"), true);
          } else if(LTk.UM(m2.sz("OutputParams"), "PushNone") == true) {
            includeOutParams = false;
          }

          // Collect output parameters
          if(includeOutParams == true) {
            foreach (String strkey in pOut)
            {
              // Add to the requested list and to the output column index.
              requestOutParams.Add(strkey.ToLower());
              params_output_names.h(strkey, nPtrCount++);               
            }
          }

          // Collect output tables
          if(m2.sz("OutputTables") != null && m2.sz("OutputTables").Length > 0) {
            string[] pTbls = LTk.Po(m2.sz("OutputTables"), true);
            foreach(String strkey in pTbls) {                    
              outTables.Add(strkey);
            }
          }

          if(m2.sz("OutputHashKeys") != null && m2.sz("OutputHashKeys").Length > 0) {
            string[] toks2 = LTk.Po(m2.sz("OutputHashKeys"), true);
            for(i = 0; i < toks2.Length; i++) {
              // Hash keys continue the column numbering after the output parameters.
              params_output_names.h(toks2[i], nPtrCount++);
            }
          }

          // Determine the push action we'll take.
          pushType = "View";
          if(m2.sz("PushType") != null && m2.sz("PushType").Length > 0) {
            pushType = m2.sz("PushType");
          }
          // Iterate is compared case-sensitively here and in the callbacks, while View and
          // FunctionModule below ignore case.
          if(pushType.Equals("Iterate")) {
            myOb.Config("ParseTables=false");

            // Assign output parameters list.
            RowList test = m2.QE();
            test.SetReturn(true);
            test.SetNameIndex(params_output_names);

            // Set initial values.
            cur = new PiF();
            // The buffer must have one slot per column before callbacks call SetAt on it.
            for(int i2 = 0; i2 < params_output_names.Count(); i2++) {
              cur.Add(null);
            }
            m2.QE().SetCurrent(cur);
          }

          // Opens the window in which the callbacks act.
          logging = true;

          myOb.Regulate();

          logging = false;
        } catch (EvdeFenOdbcException) {
          // When OnError fired and RFCUrl is set, the stored error number and message replace the
          // exception; otherwise it is rethrown unchanged.
          if (m_bFreezeError && !LTk.Uz(m2.sz("RFCUrl"))) {
            throw new EvdeFenOdbcException("Function Call", "ERROR: {0}. Message: {1}", m_freezeErrorNum, m_freezeErrorMessage);
          }
          throw;
        }
      } finally {
        // Release the client unless it is cached on the connection.
        if (!IsClientCached(myConnection)) {
          myOb.Functionclose();
        }
      }

      // Each table row becomes one output row with Table, Row, its columns and all output
      // parameters; a table with no rows adds nothing.
      if (StringUtil.EqualsIgnoreCase(pushType, "View")) {
        // One row per table row, with its columns and the output parameters.
        for (int nTable = 0; nTable < myOb.GetCountTables(); nTable++) {
          myOb.SetTableIndex(nTable);
          for (int nTableRow = 0; nTableRow < myOb.GetCountTableRows(); nTableRow++) {
            myOb.SetTableArrayRow(nTableRow);
            m2.dH("Table", myOb.GetTableName());
            m2.dH("Row", Convert.ToString(nTableRow));
            PiF tableFields = myOb.GetFunctionFields();
            for (int nCol = 0; nCol < tableFields.Size(); nCol++) {
              FieldsRecord tableField = (FieldsRecord)tableFields.Get(nCol);
              m2.dH("Column#", Convert.ToString(nCol));
              m2.dH("Name#", tableField.GetFieldName());
              if (!LTk.Uz(strCharacterSet)) {
                m2.dH("Value#", LTk.Pz(tableField.GetValue(), strCharacterSet));
              } else {
                m2.dH("Value#", LTk.Pg(tableField.GetValue()));
              }
            }
            PiF outputs = myOb.GetOutputParameters();
            for (int nParam = 0; nParam < outputs.Size(); nParam++) {
              FunctionFieldsRecord outputField = (FunctionFieldsRecord)outputs.Get(nParam);
              m2.dH("Name#", outputField.GetFieldName());
              m2.dH("Value#", outputField.GetValue());
            }
            m2.AddRow();
          }
        }
      } else if (StringUtil.EqualsIgnoreCase(pushType, "FunctionModule")) {
        // Output parameters in a single row.
        if (includeOutParams) {
          PiF outputs = myOb.GetOutputParameters();
          // The parameter row is added only if at least one output passed the requested-name
          // filter.
          if (outputs.Size() > 0) {
            int nAdded = 0;
            for (int nParam = 0; nParam < outputs.Size(); nParam++) {
              FunctionFieldsRecord outputField = (FunctionFieldsRecord)outputs.Get(nParam);
              if (requestOutParams.Size() == 0 || requestOutParams.Contains(outputField.GetFieldName().ToLower())) {
                m2.dH("Name#", outputField.GetFieldName());
                m2.dH("Value#", outputField.GetValue());
                nAdded++;
              }
            }
            if (nAdded > 0) {
              m2.AddRow();
            }
          }
        }

        // Table rows, with columns named [Table]_[Field].
        for (int nTable = 0; nTable < myOb.GetCountTables(); nTable++) {
          myOb.SetTableIndex(nTable);
          if (outTables.Count() == 0 || outTables.Contains(myOb.GetTableName())) {
            for (int nTableRow = 0; nTableRow < myOb.GetCountTableRows(); nTableRow++) {
              myOb.SetTableArrayRow(nTableRow);
              PiF tableFields = myOb.GetFunctionFields();
              for (int nCol = 0; nCol < tableFields.Size(); nCol++) {
                FieldsRecord tableField = (FieldsRecord)tableFields.Get(nCol);
                if (!LTk.Uz(strCharacterSet)) {
                  // Columns are named table_field, e.g. "ITAB_F1".
                  m2.dH(myOb.GetTableName() + "_" + tableField.GetFieldName(), LTk.Pz(tableField.GetValue(), strCharacterSet));
                } else {
                  m2.dH(myOb.GetTableName() + "_" + tableField.GetFieldName(), LTk.Pg(tableField.GetValue()));
                }
              }
              m2.AddRow();
            }
          }
        }
      }

      // Was an exception raised?
      if (errVal != null) {
        // Thrown only after any View or FunctionModule rows have been added.
        throw errVal;
      }
      // Adds the last Iterate row, which no later structure callback opened a new row for.
      if (dataContained || dataNewRow) {
        m2.AddRow();
      }
    }/*xy*/

    protected internal override void recordBundleCallback(String tag, byte[] byteData) {
      int column;

      // Acts only with no stored error, in Iterate mode, with output params on and inside the
      // Regulate window.
      if (errVal == null && pushType.Equals("Iterate") && includeOutParams == true && logging == true) {                
        try { 
          // Checked if this tag is in the list of requested fields.
          if ((requestOutParams.Size() == 0 || requestOutParams.Contains(tag.ToLower())) &&
              params_output_names.ContainsKey(tag)) {
            // The tag must be in both lists; the requested list is checked lower-cased, the column
            // index with the tag as given.
            column = (int)params_output_names.D(tag);

            // Standard is now to use whatever came from SAP, so no more trimming.
            if (!LTk.Uz(strCharacterSet)) {
              // A later bundle with the same tag overwrites the earlier value in the same row.
              cur.SetAt(LTk.Pz(byteData, strCharacterSet), column);
            } else {
              cur.SetAt(LTk.Pg(byteData), column);
            }

            dataContained = true;
          }
        }
        catch(EvdeFenOdbcException x) {
          errVal = x;
        }
      }
    }// recordBundleCallback()

    protected internal override void structureCallback(String tag, String structureName, byte[] byteData) {
      int column;

      if (errVal == null && pushType.Equals("Iterate") && logging == true)
      {
        try { 
          // Start a new row when the previous structure ended with data.
          if (dataNewRow) {
            myM2.AddRow();
            myM2.QE().SetNameIndex(params_output_names);
            cur = new PiF();
            for (int i = 0; i < params_output_names.Count(); i++) {
              cur.Add(null);
            }
            myM2.QE().SetCurrent(cur);
            dataNewRow = false;
          }

          // Checked if this structure is in the list of requested tables.
          if ((outTables.Count() == 0 || outTables.Contains(tag)) &&
              params_output_names.ContainsKey(tag + "_" + structureName))
          {
            // The column key joins tag and structure name, so tag "ITAB" with name "F1" needs the
            // hash key "ITAB_F1".
            column = (int)params_output_names.D(tag + "_" + structureName);

            // Standard is now the structure_fieldname combined.
            if (!LTk.Uz(strCharacterSet)) {
              cur.SetAt(LTk.Pz(byteData, strCharacterSet), column);
            } else {
              cur.SetAt(LTk.Pg(byteData), column);
            }
            dataContained = true;
          }
        }
        catch(EvdeFenOdbcException x) {
          errVal = x;
        }
      }
    }// structureCallback()

    /// <summary>
    /// Only marks the row as pending; adding it waits for the next structure or the end of xy, so
    /// an end with no data adds no empty row.
    /// </summary>
    protected internal override void structureEndCallback(String tag, byte[] byteData) {                   
      if (dataContained == true && logging == true)
      {
        dataNewRow = true;          
        dataContained = false;
      }    
    }// structureEndCallback()

  }// class EvdeFenODBCmSAPERPFunctionBase
}
