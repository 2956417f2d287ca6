/*
 * One service document entry: a kind that defaults to EntitySet, plus an href and a name.
 */
namespace dto150P
{
   internal sealed class ServiceEntry
   {
     public string Kind = "EntitySet";
   public string Href = "";
   public string Name = "";
   }
}
