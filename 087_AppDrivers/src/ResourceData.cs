/*
 * Subclass of StatusUpdate that adds only an assembly-visible static byte array.
 */
namespace App.Drivers
{
    class ResourceData : StatusUpdate
    {
      internal static byte[] Bytes;
    }
}
