namespace QueryRewriting
{
    /// <summary>
    /// Provides boundary token generation.
    /// </summary>
    internal class IdGenerator
    {
        public static string GenerateId()
        {
            // The id is the hex form of a 32-bit hash of a new GUID, so it is short but not
            // guaranteed unique.
            string id = System.Guid.NewGuid().GetHashCode().ToString("x");
            return id;
        }
    }
}
