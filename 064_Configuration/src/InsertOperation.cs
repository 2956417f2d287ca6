/*
 * Runs an insert request after checking that the connection has an OAuth access token and, when
 * the request demands one, a target. Execute works in a fixed order: a(request) and d() come
 * first, then requireTarget checks the request, then the Target input is set from m. After that,
 * the AuthHelper step runs when AuthHelper.t allows it. M then runs with an OperationExecutor and
 * this handler, and each returned row is passed back through CollectResult into N before o() is
 * called.
 */
using System;

namespace Configuration {
internal class InsertOperation : BaseOperation, IOperation, IOperationHandler {
  
  // Gets program metadata information.
  public string GetDescription() {
    DescriptionBuilder stringBuilder = new DescriptionBuilder();
    stringBuilder.FL("<rsb:info                     desc='Performas a FacebookOps operation.'>");
    stringBuilder.FL("<input name='*'               desc='There may be many inputs specified for many different column names.' />");
    stringBuilder.FL("<output name='id'             desc='Id of the returned entity.' />");
    stringBuilder.FL("<output name='*'              desc='Entities may be returned with many values.' />");
    stringBuilder.FL("</rsb:info>");
    string ret = stringBuilder.ToString();
    return ret;
  }

  // Executes the request.
  public void Execute(OperationRequest request) {
    
    a(request);

    d();

    requireTarget(c, this.p);

    U.YT("Target", m);

    // For the "adreportschedules" relation, requireTarget has already checked that accountid is
    // present, so the lowercase "target" input gets a non-empty account id.
    bool isAdAccount = "adreportschedules".Equals(request.Ls("relationtype"));

    if (isAdAccount) {
      U.YT("target", request.Ls("accountid"));
    }

    E();
    
    if (AuthHelper.t(this.p)) {
      AuthHelper.C(c, this.p, U);
    }

    try { M(new OperationExecutor(), U, this); }
    catch (OperationException ex) { throw new OperationException(ex); }
    o();
  }

  /// <summary>
  /// The token check comes before the target check, so a request missing both reports the token
  /// error.
  /// </summary>
  private void requireTarget(OperationRequest request, OperationContext context) {
    bool targetsRequired = false;
    // An absent targetrequired leaves the flag false; a present value is parsed by StringHelper.K,
    // with false as its fallback.
    if (!StringHelper.PW(request.Ls("targetrequired")))
      targetsRequired = StringHelper.K(request.Ls("targetrequired"), false);
    
    // The target resolved here, or defaulttarget when it is empty, is used only for the
    // required-target check below.
    string target = AuthHelper.r(request, context);
    if (StringHelper.PW(target) && !StringHelper.PW(request.Ls("defaulttarget")))
      target = request.Ls("defaulttarget");
    
    if (StringHelper.PW(AuthHelper.r(context)))
      throw ErrorFactory.f("InsertOperationException", "The OAuth Access Token must be specified to perform this operation.");

    if (targetsRequired && StringHelper.PW(target))
      throw ErrorFactory.f("InsertOperationException", "A target must be specified to perform this operation.");
    
    if ("adreportschedules".Equals(request.Ls("relationtype"))) {
      if (StringHelper.PW(request.Ls("accountid"))) {
        throw ErrorFactory.f("InsertOperationException", "You must specify an AdAccountId to schedule a report.");
      }
    }
  }

  // Adds a row to the results.
  public void CollectResult(OperationContext row) {
    // The cast throws InvalidCastException if row is not a ResultRowAccessor.
    ResultRow drpResult = ((ResultRowAccessor)row).r();
    this.N.Add(drpResult);
  }

}

}
