/*
 * Reuses USF's directory formatter unchanged under another class name.
 */
namespace dorvaTor 
{
internal class USc : USF {
}
}
