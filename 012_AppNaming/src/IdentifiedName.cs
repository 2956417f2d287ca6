/*
 * Sealed internal NamedItem subclass whose constructor passes its id and name straight to the base
 * constructor.
 */
namespace App.Naming
{
  internal sealed class IdentifiedName : NamedItem
  {
    public IdentifiedName(int id, string name) : base(id, name) 
    {
    }
  }
}
