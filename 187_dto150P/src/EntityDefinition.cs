/*
 * Describes one entity type: its name, set, namespace, base type and URL, its visible, abstract
 * and open flags, and a yrP of properties.
 */
namespace dto150P
{
   internal sealed class EntityDefinition
   {
     public string Name = "";
   public string EntitySet = "";
   public string Namespace = "";
   public string BaseType = "";
   public string Url = "";
   public bool IsVisible = true;
   public bool IsAbstract = false;
   public bool IsOpen = false;
   public yrP Properties = new yrP();
   }
}
