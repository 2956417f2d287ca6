/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace dbo230h
{
  internal class AuthReserved
  {
  }

}
