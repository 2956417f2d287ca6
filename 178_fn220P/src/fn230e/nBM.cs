/*
 * Exchanges an OAuth verifier code for access and refresh tokens. du sets a default scope list
 * when none is given and tells e whether AuthMode is WEB. e gets the code from GetVerifier, sends
 * it with the client id and secret in the access_token_url query, and parses the XML reply at
 * /Access_Token, so Wn calls yQ for each row.
 */
using System;

namespace fn230e {
  internal class nBM : Cu, lH {
    public string Eo() { string rr = ""; return rr; }
    public void du(Ofn obj) {
      nMd auth = nMd.Yi(obj);

      if (aB.yj(obj.ir("scope")))
        auth.HR().H("scope", "NOTIF,SUPSVC,TAXINV,ATTEND,CONFIG,ERECPT,EXPRPT,EXTRCT,IMAGE,INSGHT,ITINER,LIST,MTNG,PAYBAT,TRVPRF,TRVREQ,TWS,USER");

      string AuthMode = obj.ir("AuthMode");
      this.e(auth, obj, (!aB.yj(AuthMode) && aB.MC(AuthMode, "WEB")));
    }
    /// <summary>
    /// Throws only when the /Error node has a non-null message; otherwise e goes on to parse the
    /// same body.
    /// </summary>
    private void CheckError(Ofn obj, string n) { Wn parser = new Wn(obj); parser.P(n, "/Error"); HdJ<nVB> rows = parser.O(); if (rows.rM() > 0) { nVB row = rows.bM(0); if (row.iN("message") != null) throw new EP("", row.iN("message")); } }
    protected internal na cyu;
    /// <summary>
    /// A request EP is absorbed only when the reply is application/xml, letting CheckError raise
    /// the /Error message; other failures are rethrown.
    /// </summary>
    public void e(nMd auth, Ofn obj, bool p) { this.M = new nz(obj.aT(), Qu.xv(obj)); this.M.MO(true); this.M.MT(true); this.M.bL("client_id,client_secret,refresh_token"); this.M.bK("Token"); string client_id = obj.ir("client_id"); string client_secret = obj.ir("client_secret"); string body; string code = this.GetVerifier(auth, obj, p); this.M.br(obj.ir("access_token_url") + "?code=" + code + "&client_id=" + client_id + "&client_secret=" + client_secret); this.M.MK("xml"); this.cyu = new na(this.M); this.Q = new nJ(); this.cyu.I(this.Q); try { try { this.cyu.P(); body = this.Q.A(); string contentType = this.cyu.G(); if (contentType != null && !contentType.Contains("xml")) { throw lf.l("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { contentType }); } } catch (EP) { body = this.Q.A(); string contentType = this.cyu.G(); if (body != null && contentType != null && contentType.Contains("application/xml")) { this.CheckError(obj, body); } else throw; } } finally { cyu.U(); } Wn parser = new Wn(obj); parser.v(this); parser.P(body, "/Access_Token"); } 
    /// <summary>
    /// Without a verifier property, only interactive mode (r true) may run nME.G to get one;
    /// otherwise a 500 error is raised.
    /// </summary>
    private string GetVerifier(nMd a, Ofn ro, bool r) { string verifier = ro.ir("verifier"); if (aB.yj(verifier)) { if (!r) { throw nBR.Y("500", "The verifier property must be set before calling this method.", new object[0]); } nME.G(a, ro); verifier = a.S(); } return verifier; }
    protected internal nz M;
    protected internal nJ Q;
    public void yQ(Ofn obj){ obj.pM("OAuthAccessToken", obj.ad().iN("token")); obj.pM("OAuthRefreshToken", obj.ad().iN("refresh_token" ) ); EB t = EB.w(obj.ad().iN("expiration_date")); long date = t.Vf() - EB.j().Vf(); obj.pM("ExpiresIn", "" + date ); obj.ab(); }
    public void yu(HdJ<nVB> objs){ } } }
