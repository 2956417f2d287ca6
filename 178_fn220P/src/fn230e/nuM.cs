/*
 * Data holder with strings G, x and q, string map b, HdJ<nud> O, and private nGz-keyed map.
 */
namespace fn230e
{
  internal class nuM
  {



    public string G = "";

    public OdG<string, string> b = new OdG<string, string>
    (
    );

    public HdJ<nud> O = new HdJ<nud>
    (
    );

    public string x = "";
    public string q = "";

    private OdG<nGz, HdJ<nMf>> parameterGroups
   = new OdG<nGz, HdJ<nMf>>
     (
     );
  }
}
