/*
 * Flatbuffer table type with no members of its own, so it only has KtW's inherited table access.
 */
namespace dbo230h
{
  internal class Kti : KtW
  {
  }
}
