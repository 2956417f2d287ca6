/*
 * Container node with type code 2 whose tag is the string it was built with; its element is taken
 * from its first child.
 */
namespace cjo240E
{
  internal sealed class ExY : ExE
  { 
    public string J="";

    public ExY(string str) 
    {
      J=str;
    }

    public override string mbI() 
    {
      return J;
    }

    public override string mbZ() 
    {
      return "";
    }
 
    public override int mvF()
    {
      return 2;
    }

    public override ExG mvA() 
    {
      // The first child must be an ExI or the cast throws; a node with no children returns null.
      ExI ex=(ExI)mbE();
      return ex==null?null:ex.mvm();
    }
  }
}
