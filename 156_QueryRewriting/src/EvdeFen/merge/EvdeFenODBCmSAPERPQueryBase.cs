using System;

using evdefen.merge;

namespace evdefen.merge {
  class EvdeFenODBCmSAPERPQueryBase: EvdeFenODBCmSAPERPBase, evdefen.merge.CCall {
    public String dt() {
      String dummy = "";

      return dummy;
    }
    public void xy(evdefen.merge.PiJ m2) {
      // DECLS
      string UserGroup;
      int nParamIndex;
      string strUpperLimit;
      string strLowerLimit;
      string strRangeCode;
      int nRangeCode = 0;
      string value;

      try {
        // PARAM EXTRACT
        PxC.p(m2, "UserGroup");
        PxC.p(m2, "Queryname");

        ///////////////////////////////////////////////////////////////
        //

        // Verify the connection for the Query has been made.
        CheckConnection(m2);


        //
        ///////////////////////////////////////////////////////////////
        UserGroup = m2.sz("UserGroup");

        // EXECUTE
        if (LTk.Uz(m2.sz("Workspace"))) {
          myOb.SetWorkspace(PQX.QUERY_WORKSPACE_GLOBAL);
        } else {
          if (m2.sz("Workspace").ToLower().Equals("global")) {
            myOb.SetWorkspace(PQX.QUERY_WORKSPACE_GLOBAL);
          } else if (m2.sz("Workspace").ToLower().Equals("local")) {
            myOb.SetWorkspace(PQX.QUERY_WORKSPACE_LOCAL);
          }
        }
        myOb.SetName(m2.sz("Queryname"));
        myOb.SetUserGroup(UserGroup);

        m_bNoResults = false;

        myOb.RunQuery();

        // Reset the m_bNoResults after executing the query.
        m_bNoResults = false;

        if (!LTk.Uz(m2.sz("Limit"))) {
          myOb.SetRowCount(LTk.UM(m2.sz("Limit")));            
        }
        
        // Check if the SelectionCriteria was passed in.
        if (m2.su("ParamIndex") != m2.su("ParamUpperLimit") || m2.su("ParamUpperLimit") != m2.su("ParamLowerLimit") ||
            m2.su("ParamLowerLimit") != m2.su("ParamRangeOption") || m2.su("ParamLowerLimit") != m2.su("ParamName")) {
          throw new EvdeFenOdbcException("Execute Query", "An error occurred while reading the selection criteria.");
        }

        for (int i = 0; i < m2.su("ParamIndex"); i++)
        {
          strUpperLimit = m2.dF("ParamUpperLimit", i);
          strLowerLimit = m2.dF("ParamLowerLimit", i);
          strRangeCode  = m2.dF("ParamRangeOption", i);
          nRangeCode = 0;

          // Verify that the Parameter Index is valid.
          nParamIndex   = LTk.UM(m2.dF("ParamIndex", i));
          if (nParamIndex < 0 || nParamIndex > myOb.GetSelectValuesetCount()) {
            throw new EvdeFenOdbcException("Execute Query",
              "The specified parameter {0} is not recognized as a valid selection criteria.",
              m2.sz("ParamName")
            );
          }
          
          // Translate the RangeCode.  
          if (strRangeCode.Equals("EQ")) {
            nRangeCode = 0;
          }
          else if (strRangeCode.Equals("NE")) {
            nRangeCode = 1;
          }
          else if (strRangeCode.Equals("GT")) {
            nRangeCode = 2;
          }
          else if (strRangeCode.Equals("LT")) {
            nRangeCode = 3;
          }
          else if (strRangeCode.Equals("GE")) {
            nRangeCode = 4;
          }
          else if (strRangeCode.Equals("LE")) {
            nRangeCode = 5;
          }
          else if (strRangeCode.Equals("BT")) {
            nRangeCode = 6;
          }
          else if (strRangeCode.Equals("NB")) {
            nRangeCode = 7;
          }
          else if (strRangeCode.Equals("CP")) {
            nRangeCode = 8;
          }
          else if (strRangeCode.Equals("NP")) {
            nRangeCode = 9;
          }

          // Assign the Parameter.
          myOb.SetSelectParameter(nParamIndex);
          myOb.GetSelectValuesetSelections().Add(new QueryValuesetRecord(strUpperLimit, strLowerLimit, nRangeCode, 0));
        }

        // Only set if variant is NOT empty.
        if (!LTk.Uz(m2.sz("Variant"))) {
          myOb.SetVariantName(LTk.Pj(m2.sz("Variant")));
        }

        // Reset the m_bNoResults after executing the query.
        m_bNoResults = false;

        // Initialized the result table.
        myOb.InitializeResultTable();

        // Reset the m_bNoResults after executing the query.
        m_bNoResults = false;

        if (strLogFilename != null && strLogFilename.Length > 0 && m_nVerbosity >= 3) {
          Diag dg = Diag.S(strLogFilename);
          dg.W(3, "Executed query " + m2.sz("Queryname") + ", found " + myOb.GetRecordCount() + " results.");
        }

        // Iterate through the result records.
        for (int nRecord = 0; nRecord < myOb.GetRecordCount(); nRecord++)
        {
          myOb.GetRecord(nRecord);
          PiF queryRecord = myOb.GetQueryFieldsValues();
          for (int i = 0; i < queryRecord.Size(); i++) {
            value = "";
            FieldsRecord test = (FieldsRecord)queryRecord.Get(i);

            // Decode the value with the given character set.
            if (!LTk.Uz(ConvertNullTo)) {
              value = LTk.Pz(test.GetValue(), ConvertNullTo);

              // Standard is now the field name with "without" the {{}} characters, just the name.
              m2.dH(LTk.ToUpper(myOb.GetField("QueryFieldsOriginalName[" + i + "]").Trim()), value);
            } else {
              // Otherwise use the default decoding.
              value = LTk.trimField(test.GetValue());

              // Standard is now the field name with "without" the {{}} characters, just the name.
              m2.dH(LTk.ToUpper(myOb.GetField("QueryFieldsOriginalName[" + i + "]").Trim()), value);
            }

            if (nRecord == 0 && strLogFilename != null && strLogFilename.Length > 0 && m_nVerbosity >= 3) {
              Diag dg = Diag.S(strLogFilename);
              dg.W(3, "Found result value \"" + value + "\", for SAP Query column [" + myOb.GetField("QueryFieldsOriginalName[" + i + "]").Trim() + "].");
            }
          }

          // Add row.
          m2.AddRow();
        }
      } catch (Exception x) {
        // Workaround for any data selection exception, that we'll return zero rows for.
        String FormattedMessage = x.Message;
        if (FormattedMessage.IndexOf("NO_DATA_SELECTED") == -1) {
          if (m_bNoResults && !LTk.Uz(m2.sz("RFCUrl"))) {
            throw new EvdeFenOdbcException("Execute Query", "ERROR: {0}. Message: {1}", m_freezeErrorNum, m_freezeErrorMessage);
          } else {
            throw new EvdeFenSqlException(FormattedMessage);
          }
        }
      } finally {
        // Released the query object.
        myOb.Queryclose();
      }

    }// xy()
  }// class EvdeFenODBCmSAPERPQueryBase
}
