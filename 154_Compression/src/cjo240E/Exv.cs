/*
 * Container node with type code 4 and the fixed tag "FG"; the wrapped ExG's N() value is the
 * second name that mbL also accepts.
 */
namespace cjo240E
{
  internal sealed class Exv : ExE
  {
    private ExG element;
  
    public Exv(ExG h) 
    {
      element=h;
    }

    public override string mbI() 
    {
      return "FG";
    }
    

    public override string mbZ() 
    {
      return element.N();
    }

    public override int mvF() 
    {
      return 4;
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
