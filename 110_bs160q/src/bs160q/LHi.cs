/*
 * Declares LHi as a subclass of LHH that adds no members.
 */
namespace bs160q 
{ 
  internal class LHi : LHH
  {
  }
}
