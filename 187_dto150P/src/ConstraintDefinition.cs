/*
 * Holds a referential constraint: its principal and dependent roles, each with a yrV<string> of
 * property names, plus its name and partner.
 */
namespace dto150P
{
   internal sealed class ConstraintDefinition
   {
     public string PrincipalRole = "";
   public yrV<string> PrincipalProperties = new yrV<string>();
   public string DependentRole = "";
   public yrV<string> DependentProperties = new yrV<string>();
   public string Name = "";
   public string Partner = "";
   }
}
