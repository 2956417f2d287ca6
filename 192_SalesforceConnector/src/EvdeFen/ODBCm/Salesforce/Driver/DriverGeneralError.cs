/*
 * General driver error whose constructors forward their arguments to DriverError.
 */
namespace EvdeFen.ODBCm.Salesforce.Driver
{
    internal class DriverGeneralError : DriverError
    {
        // methods
        public DriverGeneralError() : base(0)
        {
        }
        public DriverGeneralError(int code, string message) : base(code, message)
        {
        }
        /// <summary>
        /// Passes only the message, with no code, unlike the parameterless constructor, which
        /// passes 0.
        /// </summary>
        public DriverGeneralError(string message) : base(message)
        {
        }
    }
}
