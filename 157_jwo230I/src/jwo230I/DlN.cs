/*
 * Holds one table description (name, request and response type, xpath, description) and writes it
 * as a row's fields through t; D adds optional child details that, when set, also emit child and
 * response-root fields.
 */
namespace jwo230I
{
  internal sealed class DlN
  {
    public string i;
    public string K;
    public string q;
    public string L;
    public string A;
    public string s;
    public string R;


    public DlN( string a_name, string a_requestType, string a_responseType, string a_xpath, string a_description )
    {
      i = a_name;
      K = a_requestType;
      q = a_responseType;
      L = a_xpath;
      A = a_description;
    }


    public void D( string a_childXpath, string a_childType )
    {
      s = a_childXpath;
      R = a_childType;
    }


    public void t( DIw p )
    {
      p.vL( "TableName", i );
      p.vL( "Description", A );
      p.vL( "other:requesttype", K );
      p.vL( "other:responsetype", q );
      p.vL( "other:xpath", L );
      // The child fields are written only when D has set s to non-null; R alone is not checked.
      if ( s != null )
      {
        p.vL( "other:childxpath", R );
        p.vL( "other:childtype", s );
        p.vL( "other:isresponseroot", "false" );
      }
    }
    

  }
}
