/*
 * Plain holder for one association end's role, type and multiplicity strings, each defaulting to
 * empty.
 */
namespace dto150P
{
   internal sealed class AssociationEndDefinition
   {
     public string Role = "";
   public string Type = "";
   public string Multiplicity = "";
   }
}
