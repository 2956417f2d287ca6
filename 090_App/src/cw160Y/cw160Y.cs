/*
 * Two error classes that add no logic, passing a code and message, or a message alone, straight to
 * their shared base class.
 */
namespace cw160Y {
    internal class SeekBeforeStartError: EBu {
        public SeekBeforeStartError(int code, string message) : base(code, message) {
        }
    }

    internal class UnexpectedValueError: EBu {
        /// <summary>
        /// Passes only the code 0 to the base.
        /// </summary>
        public UnexpectedValueError() : base(0) {
        }
        
        public UnexpectedValueError(int code, string message) : base(code, message) {
        }
        
        public UnexpectedValueError(string message) : base(message) {
        }
    }
}
