/*
 * Reuses USB's Ung.l() formatter unchanged under another class name.
 */
namespace dorvaTor 
{
internal class USl : USB {
}
}
