namespace QueryRewriting
{
    /// <summary>
    /// Provides boundary token generation.
    /// </summary>
    internal class IdGenerator
    {
        public static string GenerateId()
        {
            // The id is the hex form of a new GUID, using all 128 bits so that ids do not collide
            // in practice.
            return System.Guid.NewGuid().ToString("N");
        }
    }
}
