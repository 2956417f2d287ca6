/*
 * Declares Lin as a subclass of LYw that adds no members.
 */
namespace bs160q 
{ 
  internal class Lin : LYw
  {
  }
}
