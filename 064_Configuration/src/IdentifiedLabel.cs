/*
 * Label type that can only be built with both an id and text, both passed to HiL.
 */
namespace Configuration
{
   internal class IdentifiedLabel: HiL
   {
      public IdentifiedLabel(int id, string text) : base(id, text) { }
   }
}
