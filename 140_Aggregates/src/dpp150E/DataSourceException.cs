/*
 * Exception type that passes a numeric code and a message straight to its ygo base.
 */
namespace dpp150E
{
    class DataSourceException : ygo
    {
        public DataSourceException(int code, string message) : base(code, message)
        {
        }
    }
}
