/*
 * Container node with type code 5 and the fixed tag "TX"; the wrapped ExG's N() value is the
 * second name that mbL also accepts.
 */
namespace cjo240E
{
  internal sealed class ExF : ExE
  {
    private ExG element;
  
    public ExF(ExG r) 
    {
      element=r;
    }

    public override string mbI() 
    {
      return "TX";
    }


    public override string mbZ() 
    {
      return element.N();
    }

    public override int mvF() 
    {
      return 5;
    }

    public override ExG mvm() 
    {
      return element;
    }

    public override ExG mvA() 
    {
      return element;
    }
  }
}
