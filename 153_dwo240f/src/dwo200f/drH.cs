/*
 * Copies the input item and, when jwt_cert_store_type is GOOGLEJSON, rewrites it to PEMKEY_FILE
 * with use_google_json_key set to true. It then runs drU on the copy through context.Call, so drU
 * loads the key through drk.
 */
namespace dwo200f
{
  using MelmeTro;

  internal class drH : MelmeTro.RSBOperation
  {
    public string Info()
    {
      string result = null;
      return result;
    }

    public void Exec(MelmeTro.RSBContext context)
    {
      MelmeTro.RSBItem item = context.CreateItem();
      Hv.iL(context.GetInputItem(), item, false);
      if ((Hv.of(item.GetAttr("jwt_cert_store_type"), "GOOGLEJSON")))
      {
        item.SetAttr("jwt_cert_store_type", "PEMKEY_FILE");
        item.SetAttr("use_google_json_key", "true");
      }
      context.Call(new drU(), item);
    }
  }
}
