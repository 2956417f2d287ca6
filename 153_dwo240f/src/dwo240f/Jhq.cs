/*
 * Exchanges a refresh token for new tokens. Exec posts a form-encoded refresh_token grant with the
 * client id and secret to access_token_url and takes the response text from JZ. It parses that
 * text under /json, and gY outputs the access token, the refresh token and the expiry.
 */
namespace dwo240f
{
  internal class Jhq : MelmeTro.RSBOperation, WW
  {
    public void Exec(MelmeTro.RSBContext context)
    {
      string tokenUrl = context.GetInput("access_token_url");
      string refreshToken = context.GetInput("refresh_token");
      string clientId = context.GetInput("client_id");
      string clientSecret = context.GetInput("client_secret");
      // Each value is percent-encoded by Uri.EscapeDataString, and a null input becomes empty. For
      // example, the refresh token a+b/c is sent as a%2Bb%2Fc.
      string postData = "grant_type=refresh_token&refresh_token=" + System.Uri.EscapeDataString(refreshToken ?? "")
        + "&client_id=" + System.Uri.EscapeDataString(clientId ?? "")
        + "&client_secret=" + System.Uri.EscapeDataString(clientSecret ?? "");
      VJ vj = new VJ(context.GetInputItem(), IO.cQ(context));
      vj.QR().Add("client_id");
      vj.QR().Add("client_secret");
      vj.QR().Add("refresh_token");
      vj.QR().Add("code");
      vj.WD(true);
      // access_token and refresh_token are added to Qv only when not already present, so no
      // duplicate names are added.
      if (!vj.Qv().Contains("access_token"))
        vj.Qv().Add("access_token");
      if (!vj.Qv().Contains("refresh_token"))
        vj.Qv().Add("refresh_token");
      vj.WL(true);
      vj.H("application/json");
      Ju ju = new Ju(vj);
      ju.c(postData);
      vj.jQ(tokenUrl);
      string response = new JZ().o(ju, "POST");
      Wu wu = new Wu(context);
      wu.ux((WW) this);
      wu.gP(response, "/json");
    }

    public string Info()
    {
      string str = (string) null;
      return str;
    }

    public void gX(gEA<MelmeTro.RSBItem> items)
    {
    }

    public void gY(MelmeTro.RSBContext context)
    {
      MelmeTro.RSBItem rsbItem = context.GetOutputItem();
      context.SetOutput("OAuthAccessToken", rsbItem.GetAttr("access_token"));
      context.SetOutput("OAuthRefreshToken", rsbItem.GetAttr("refresh_token"));
      string attribute = rsbItem.GetAttr("expires_in");
      // A missing expires_in gives an empty ExpiresIn output rather than null.
      if (attribute == null)
        attribute = "";
      context.SetOutput("ExpiresIn", attribute);
      context.PushItem();
    }
  }
}
