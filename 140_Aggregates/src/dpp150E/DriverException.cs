/*
 * Exception type whose constructors all delegate to ygo base constructors.
 */
namespace dpp150E
{
    class DriverException : ygo
    {
        #region "Constructors"
        /// <summary>
        /// The parameterless form passes code 0 to the base.
        /// </summary>
        public DriverException() : base(0)
        {
        }
        public DriverException(int code, string message) : base(code, message)
        {
        }
        public DriverException(string message) : base(message)
        {
        }
        #endregion
    }
}
