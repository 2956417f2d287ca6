/*
 * Runs a FacebookOps operation without per-relation target handling. Init runs PreInit,
 * SetupChooseConnection and ParamManagePost in that order, applies the access token only when one
 * is specified, and connects through a new GetDataHandler. A failure whose message mentions access
 * token validation invalidates the stored token before being rethrown wrapped. PostProcess runs
 * only after a successful connect.
 */
using EvdeFen.ADO;
using EvdeFen.DbSchema;
using System;
using System.Linq;
using System.Text;

namespace EvdeFen.ODBCm.Facebook {
  class FacebookOpsExCommand : ADOCommandOpenPass, RN, JQ {

    public void Init(ADOCommandCallConfiguration cpi) {
      PreInit(cpi);
      SetupChooseConnection();
      ParamManagePost();
      bool accessTokenSpecified = wJN.IsAccessTokenSpecified(cpm);
      if (accessTokenSpecified) {
        wJN.SetupAccessToken(cmd, cpm, sp);
      }
      try {
        ConnectToData(new GetDataHandler(), sp, this);
      }
      catch (ADONetException ex) {
        bool accessTokenInvalid = ex.Message.Contains("Error validating access token");
        if (accessTokenInvalid) {
          wJN.InvalidateAccessToken(cpm);
        }
        throw new ADONetException(ex);
      }
      PostProcess();
    }

    /// <summary>
    /// Unlike the target-based command, no input is required here: every input is a wildcard column
    /// name.
    /// </summary>
    public string GetStoredProcedureMetadata() {
      StringBuilder metadata = new StringBuilder();
      metadata.Append("<rsb:info                     desc='Performs a FacebookOps operation.'>");
      metadata.Append("<input name='*'               desc='There may be many inputs specified for many different column names.' />");
      metadata.Append("<output name='id'             desc='Id of the returned entity.' />");
      metadata.Append("<output name='*'              desc='Entities may be returned with many values.' />");
      metadata.Append("</rsb:info>");
      var s = metadata.ToString();
      return s;
    }

    public void ExecuteReader(ADOTableCriteria row) {
      var pv = ((wgI)row).r();
      cDocRdr.Add 
        (pv);
    }
  }
}
