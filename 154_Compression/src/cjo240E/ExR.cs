/*
 * Root container with type code 6, empty names and no element; mbL accepts only the exact tag
 * "root".
 */
namespace cjo240E
{
  using System;

  internal sealed class ExR : ExE
  {
    public override string mbI() 
    {
      return "";
    }
    

    public override string mbZ() 
    {
      return "";
    }

    public override int mvF() 
    {
      return 6;
    }

    public override ExG mvm() 
    { 
      return null;
    }

    public override bool mbL(string tag) 
    {
      return "root".Equals(tag);
    }
  }
}
