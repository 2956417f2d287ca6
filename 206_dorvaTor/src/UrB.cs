/*
 * Reuses UrV's last-write-time formatter unchanged under another class name.
 */
namespace dorvaTor 
{
internal class UrB : UrV {
}
}
