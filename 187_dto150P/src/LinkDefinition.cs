namespace dto150P
{
   internal sealed class LinkDefinition
   {
     public string Relation = "";
   public string Title = "";
   public string Href = "";
   }
}
