/*
 * Declares LHw as a subclass of LYa that adds no members.
 */
namespace bs160q 
{ 
  internal class LHw : LYa
  {
  }
}
