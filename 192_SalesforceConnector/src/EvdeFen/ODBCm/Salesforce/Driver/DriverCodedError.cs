/*
 * Coded driver error whose code and message go straight to DriverError.
 */
namespace EvdeFen.ODBCm.Salesforce.Driver
{
    internal class DriverCodedError : DriverError
    {
        // methods
        public DriverCodedError(int code, string message) : base(code, message)
        {
        }
    }
}
