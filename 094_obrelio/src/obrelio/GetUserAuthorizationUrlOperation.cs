/*
 * Builds the operation that yields an authorization URL. RV returns a fixed descriptor listing the
 * inputs CallbackUrl, Permissions (with a long default scope list) and AuthType, and the single
 * output URL. dC copies those three inputs onto X, runs y, then hands X to Hf along with a fresh
 * qNP.
 */
using System;
using System.Web;

namespace obrelio{
  internal class GetUserAuthorizationUrlOperation : qHN, oH
  {
    public string RV(){
      
      qcA sb = new qcA();
      sb.fl("<rsb:info    desc='Gets an AuthURL from Facebook. You will request the auth token from this URL.'>") ;
      sb.fl("<input name='CallbackUrl' description='The URL the user will be redirected to after authorizing your application. This value must match the Site URL and App Domain in the Facebook app settings.'/>");
      sb.fl("<input name='Permissions' description='A comma-separated list of permissions to request from the user. Please check the Facebook API for a list of available permissions.'  default='user_events,user_status,user_birthday,user_photos,user_videos,user_likes,user_about_me,user_education_history,user_hometown,user_location,user_relationships,user_relationship_details,user_religion_politics,user_website,user_work_history,user_tagged_places,read_insights,publish_actions,manage_pages,read_page_mailboxes,ads_read,user_posts,publish_pages'/>");
      sb.fl("<input name='AuthType'    description='An optional parameter to pass Facebook. Set the value to rerequest to request the same permissions again if the user declined some of them.' />");
      sb.fl("<output name='URL' desc='The authorization URL, entered into a Web browser to obtain the verifier token and authorize your app.'/>");
      sb.fl("</rsb:info>");

      String info = sb.ToString();

      return info;
    }

    public void dC(qWW creq){
      
      // The SetAttr calls below write onto whatever creq.jj returned, so they must follow this
      // assignment.
      X = creq.jj();

      X.SetAttr("callback_url", creq.jg("CallbackUrl"));
      X.SetAttr("auth_type", creq.jg("AuthType"));
      X.SetAttr("scope", creq.jg("Permissions"));
      // y runs only after the three attributes are in place, and before Hf sends anything.
      y(creq, false);

      try{
        ((qWB)(object)creq).Hf(new qNP(), X);
      } catch (Exception e){
        // Whatever Hf throws is rethrown as qrW, so callers only need to handle that one type.
        throw new qrW(e);
      }
    }
  }
}
