/*
 * Declares an error type whose constructors pass a code, a message, or both straight to its base.
 */
namespace seldetro
{
    internal class ServiceError : mbV
    {
        #region Constructors and Destructors

        /// <summary>
        /// Passes only zero to the base constructor.
        /// </summary>
        public ServiceError()
            : base(0)
        {
        }

        public ServiceError(int code, string message)
            : base(code, message)
        {
        }

        public ServiceError(string message)
            : base(message)
        {
        }
        #endregion
    }

}
