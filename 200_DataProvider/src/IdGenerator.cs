using System;
namespace DataProvider
{
    internal class IdGenerator
    {
        public static string CreateUniqueId()
        {
            // The id is the hash of a new Guid in hex. It is only 32 bits, so uniqueness is not
            // guaranteed.
            return Guid.NewGuid().GetHashCode().ToString("x");
        }
    }
}
