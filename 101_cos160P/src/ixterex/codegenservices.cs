/*
 * Two error types subclass MEp and forward their codes and messages unchanged to its constructors.
 */
namespace ixterex {
    internal class CodedServiceError : MEp {
        public CodedServiceError(int code, string message) : base(code, message) {
        }
    }
    internal class ServiceError : MEp {
        /// <summary>
        /// Passes zero as the only base argument.
        /// </summary>
        public ServiceError() : base(0) {
        }
        public ServiceError(int code, string message) : base(code, message) {
        }
        public ServiceError(string message) : base(message) {
        }
    }
}
