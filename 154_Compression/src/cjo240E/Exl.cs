/*
 * Container node with type code 3 and the fixed tag "IX"; the wrapped ExG's N() value is the
 * second name that mbL also accepts.
 */
namespace cjo240E
{
  internal sealed class Exl : ExE
  {
    private ExG element;
  
    public Exl(ExG h) 
    {
      element=h;
    }

    public override string mbI() 
    {
      return "IX";
    }
    

    public override string mbZ() 
    {
      return element.N();
    }

    public override int mvF() 
    {
      return 3;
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
