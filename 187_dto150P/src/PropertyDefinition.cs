/*
 * Describes one property: its name, type name and nullability, plus length, precision, scale and
 * position, each defaulting to -1.
 */
namespace dto150P
{
   internal sealed class PropertyDefinition
   {
     public string Name = "";
   public string TypeName = "";
   public bool IsNullable = false;
   public int MaxLength = -1;
   public int Precision = -1;
   public int Scale = -1;
   public int Position = -1;
   }
}
