/*
 * Exception type that forwards a numeric code and message to Xaa.
 */
namespace rro150h {
    internal class DriverCodedException : Xaa {
        public DriverCodedException(int code, string message) : 
                base(code, message) {
        }
    }
}
