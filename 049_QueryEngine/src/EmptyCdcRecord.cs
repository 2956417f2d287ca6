/*
 * Declares an empty internal type with no members or behavior.
 */
namespace QueryEngine
{
    internal class EmptyCdcRecord
    {
  	}
}
