using System;
namespace DataProvider
{
    internal class IdGenerator
    {
        public static string CreateUniqueId()
        {
            // The id is a new Guid in hex, using all 128 bits so that ids do not collide in
            // practice.
            return Guid.NewGuid().ToString("N");
        }
    }
}
