/*
 * Provides shared input descriptors and the key-type rewrite that runs before the token and URL
 * handlers. RunWithKeyType fills a fresh input set from the context through aa.KK. It maps
 * GOOGLEJSON to PEMKEY_FILE and GOOGLEJSONBLOB to PEMKEY_BLOB, setting use_google_json_key to true
 * in both cases, and then hands the handler and the changed inputs to context.Dj.
 */
using System;

namespace dbo230h
{

  internal class GoogleAuthOperation : EK
  {

    public static string NamespaceInfo = "<ns prefix='ggl' name='http://www.vendor.example/ns?GoogleauthOps/v1/' />";

    public static string EmailInput = "<input name=email            desc='The email adress used to authenticate with Google. ClientLogin required parameter.' />";

    public static string PasswordInput = "<input name=password         desc='The password used to authenticate with Google. ClientLogin required parameter.' />";

    public static void RunWithKeyType(hmx context, RO handler)
    {
      Kqf inputs = context.aV();
      aa.KK(context.ax(), inputs, false);

      String jwt_cert_store_type = inputs.Ca("jwt_cert_store_type");

      if (aa.PV(jwt_cert_store_type, "GOOGLEJSON"))
      {
        inputs.nD("jwt_cert_store_type", "PEMKEY_FILE");
        inputs.nD("use_google_json_key", "true");
      }
      else if (aa.PV(jwt_cert_store_type, "GOOGLEJSONBLOB"))
      {
        inputs.nD("jwt_cert_store_type", "PEMKEY_BLOB");
        inputs.nD("use_google_json_key", "true");
      }

      context.Dj(handler, inputs);
    }

  }

}
