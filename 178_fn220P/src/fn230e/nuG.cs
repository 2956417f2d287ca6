/*
 * Holds one tag's name, description and external-docs object, each set by its own setter. nuB
 * fills one instance for each tag.
 */
namespace fn230e
{
  internal class nuG
  {



    public void q
    (
      string value
    )
    {
      name = value;

      return;
    }

    public void n
    (
      string value
    )
    {
      description = value;

      return;
    }



    public void B
    (
      nGP value
    )
    {
      externalDocs = value;

      return;
    }




    private string name;

    private string description;

    private nGP externalDocs;



    private OdG<string, object> values = new OdG<string, object>
    (
    );
  }
}
