/*
 * Reuses Urx's creation-time formatter unchanged under another class name.
 */
namespace dorvaTor 
{
internal class Ure : Urx {
}
}
