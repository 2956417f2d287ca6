/*
 * Returns a MailChimp authorization URL. Ra describes the inputs. YG builds UPt settings from the
 * item, lets Ukg.g configure them and produce the URL, and stores it as the url output.
 */
namespace dorvaTor {
  internal class UkQ : Ukg, FS {

    public string Ra () {
      Ull sb = new Ull();

      sb.SU("<rsb:info desc='Generate user authorization url.'>");
      sb.SU(UkU.I);
      // client_id is the only input marked required in this description.
      sb.SU("<input name='client_id' required='true' desc='The client id.'/>");
      sb.SU("<input name='callbackurl' desc='Determines where the response is sent.'/>");
      sb.SU("<input name='response_type' values='CODE,TOKEN' default='code' desc='Determines if the Google OAuth 2.0 endpoint returns an authorization code.'/>");
      sb.SU("<input name='state' desc='Indicates any state which may be useful to your application upon receipt of the response.'/>");
      sb.SU("<input name='access_type' values='ONLINE,OFFLINE' default='online' desc='Indicates if your application needs to access a Google API when the user is not present at the browser.'/>");
      sb.SU("<input name='approval_prompt' values='AUTO,FORCE' default='auto' desc='Indicates if the user should be re-prompted for consent.'/>");
      sb.SU("<output name='url' desc='The URL used to be user authorization.'/>");
      sb.SU("</rsb:info>");

      string ret = sb.ToString();
			return ret;
    }

    public void YG (Ugx item) {
      UPt oauth = UPt.gg(item);
      item.VY("url", Ukg.g(oauth, item));

      // Runs after the url output has been set on the item.
      item.oS();
    }
  }
}
