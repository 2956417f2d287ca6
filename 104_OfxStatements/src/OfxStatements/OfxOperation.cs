/*
 * Runs one of eleven OFX list operations, chosen by the operation input, and adjusts the rows it
 * yields. Execute picks the operation instance and builds a request element from the connection
 * element. It then copies connection settings through OfxQueryAttributes, fills placeholders and
 * hands the operation, request and this object to uss.sy. FinalizeRow works on one row element and
 * reads operationName and the running counter kept on this instance, so it depends on Execute
 * having run first.
 */
using System;


namespace OfxStatements {
internal class OfxOperation : OperationBase, IOperationInfo {

  protected internal OperationBase operation;
  protected internal OperationContext context;
  protected internal AttributeBag attributes = new AttributeBag();
  protected internal string operationName = null;
  protected internal int counter = 0;
  public string Describe() {
    TextBuilder fss = new TextBuilder();
    fss.UH("<rsb:info                     desc='Perform an OfxOps operation.'>");
    fss.UH("<input name='*'               desc='Inputs may vary for various operations.' />");
    fss.UH("<output name='id'             desc='Id of the returned entity.' />");
    fss.UH("<output name='*'              desc='Entities may be returned with many values.' />");
    fss.UH("</rsb:info>");
    string res = fss.ToString();
    return res;
  }
  public void Execute(OperationContext uss) {
    this.context = uss;
    this.operationName = uss.Rc("operation");
    // Names are tested in order through StringUtil.g. An unmatched name throws OperationException
    // before any request element is built.
    if (StringUtil.g(this.operationName, "ofxListAccounts")) {
      this.operation = new ListAccountsOperation();
    }
    else if (StringUtil.g(this.operationName, "ofxListBankClosingDetails")) {
      this.operation = new ListBankClosingDetailsOperation();
    }
    else if (StringUtil.g(this.operationName, "ofxListBankTransactions")) {
      this.operation = new ListBankTransactionsOperation();
    }
    else if (StringUtil.g(this.operationName, "ofxListCCClosingDetails")) {
      this.operation = new ListCCClosingDetailsOperation();
    }
    else if (StringUtil.g(this.operationName, "ofxListCCTransactions")) {
      this.operation = new ListCCTransactionsOperation();
    }
    else if (StringUtil.g(this.operationName, "ofxListInvBalances")) {
      this.operation = new ListInvBalancesOperation();
    }
    else if (StringUtil.g(this.operationName, "ofxListInvOpenOrders")) {
      this.operation = new ListInvOpenOrdersOperation();
    }
    else if (StringUtil.g(this.operationName, "ofxListInvPositions")) {
      this.operation = new ListInvPositionsOperation();
    }
    else if (StringUtil.g(this.operationName, "ofxListInvTransactions")) {
      this.operation = new ListInvTransactionsOperation();
    }
    else if (StringUtil.g(this.operationName, "ofxListLoanClosingDetails")) {
      this.operation = new ListLoanClosingDetailsOperation();
    }
    else if (StringUtil.g(this.operationName, "ofxListLoanTransactions")) {
      this.operation = new ListLoanTransactionsOperation();
    }
    else {
      throw new OperationException("OfxAdoGetOfxData", "The operation [" + this.operationName + "] has not been mapped.");
    }
    ElementNode req = uss.RR();
    ElementNode con = uss.Rt();
    // Order matters: CopyFrom runs with con first, then outputagg and the OfxQueryAttributes
    // values are set on top of it.
    req.CopyFrom(con);
    req.SetAttr("outputagg", "TRUE");
    OfxQueryAttributes.CopyConnectionAttributes(uss, req);
    // Unless OFXReadFile passes the kG test, each of the twelve keys below that passes kG is set
    // to "N/A". When OFXReadFile passes, the twelve keys are left as copied.
    if (!AttributeUtil.kG(req.GetAttr("OFXReadFile"))) {
      if (AttributeUtil.kG(req.GetAttr("user"))) {
        req.SetAttr("user", "N/A");
      }
      if (AttributeUtil.kG(req.GetAttr("password"))) {
        req.SetAttr("password", "N/A");
      }
      if (AttributeUtil.kG(req.GetAttr("appid"))) {
        req.SetAttr("appid", "N/A");
      }
      if (AttributeUtil.kG(req.GetAttr("appversion"))) {
        req.SetAttr("appversion", "N/A");
      }
      if (AttributeUtil.kG(req.GetAttr("fi_url"))) {
        req.SetAttr("fi_url", "N/A");
      }
      if (AttributeUtil.kG(req.GetAttr("fi_id"))) {
        req.SetAttr("fi_id", "N/A");
      }
      if (AttributeUtil.kG(req.GetAttr("fi_orgname"))) {
        req.SetAttr("fi_orgname", "N/A");
      }
      if (AttributeUtil.kG(req.GetAttr("ccnumber"))) {
        req.SetAttr("ccnumber", "N/A");
      }
      if (AttributeUtil.kG(req.GetAttr("accountid"))) {
        req.SetAttr("accountid", "N/A");
      }
      if (AttributeUtil.kG(req.GetAttr("accounttype"))) {
        req.SetAttr("accounttype", "N/A");
      }
      if (AttributeUtil.kG(req.GetAttr("bankid"))) {
        req.SetAttr("bankid", "N/A");
      }
      if (AttributeUtil.kG(req.GetAttr("brokerid"))) {
        req.SetAttr("brokerid", "N/A");
      }
    }
    uss.sy(this.operation, req, this);
  }
  public void FinalizeRow(ElementNode sup) {
    // Account rows take listid as id when their id fails the kG test; otherwise id is kept.
    if (this.operationName.Equals("ofxListAccounts")) {
      if (!AttributeUtil.kG(sup.GetAttr("id"))) {
        sup.SetAttr("id", sup.GetAttr("listid"));
      }
    }
    else if ((this.operationName.Equals("ofxListInvPositions")) ||
      (this.operationName.Equals("ofxListInvBalances"))) {
      // Position and balance rows get sequential ids. counter is incremented before use, so the
      // first row finalized gets AttributeUtil.kN(1) and the next kN(2).
      this.counter += 1;
      sup.SetAttr("id", AttributeUtil.kN(this.counter));
    }
    else {
      // Every other operation copies fitid into id when fitid fails the kG test.
      if (!AttributeUtil.kG(sup.GetAttr("fitid")))
        sup.SetAttr("id", sup.GetAttr("fitid"));
    }
    // Investment transaction rows also copy ofx:date into dateposted under the same kind of check,
    // after id has been set.
    if (this.operationName.Equals("ofxListInvTransactions")) {
      if (!AttributeUtil.kG(sup.GetAttr("ofx:date"))) {
        sup.SetAttr("dateposted", sup.GetAttr("ofx:date"));
      }
    }
    this.context.RU();
  }
}
}
