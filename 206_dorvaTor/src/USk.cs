/*
 * Reuses USP's division formatter unchanged under another class name.
 */
namespace dorvaTor 
{
internal class USk : USP {
}
}
