/*
 * Declares an empty internal class with no members.
 */
namespace dorvaTor 
{
internal class USW {
}
}
