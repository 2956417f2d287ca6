/*
 * PoolsInfoHandler fetches "/pools" and reports success for each match at path "$".
 * CredentialsCapture keeps the user and pass values read by the credentials parser in
 * RestRequestBase.SendRequest.
 */
namespace App.Counters {
internal class PoolsInfoHandler : RestRequestBase, IJsonCollector, IProcedure {
   public string GetDescription() {
      string ret = "<rsb:info><rsb:output name='*' desc='' /></rsb:info>";
      return ret;
   }
   public void WritePoolsInfo(ProcedureSession props) {
      SetRequestContext(props);
      ResponseBodyCollector h = new ResponseBodyCollector(props);
      h.SetCollectBody(true);
      SendRequest("GET", "/pools", null, null, h);
      PathSplitter h2 = new PathSplitter(props);
      h2.L(true);
      h2.D(this);
      h2.H(false);
      h2.j("$");
      h2.v(h.GetBody());
      h2.F();
   }
   public void ReadResponse(ProcedureSession p) {
      p.ba("success", "true");
      p.Te();
   }
}

internal sealed class CredentialsCapture : IJsonCollector {
   public string User;
   public string Password;
   public void ReadResponse(ProcedureSession p) {
      // Overwrites only while ji reports User or Password, so once a complete pair has been read
      // it is kept.
      if (KeywordValidator.ji(User) || KeywordValidator.ji(Password)) {
         User = p.Tc().fR("user");
         Password = p.Tc().fR("pass");
      }
   }
}
}
