using owo220a;

namespace owo220a
{
    /// <summary>
    /// Snowflake DataEngine Provider
    /// </summary>
    internal class SnowflakeProvider
    {
        // Default Constructor
        public SnowflakeProvider()
        {
        }
    }
}
