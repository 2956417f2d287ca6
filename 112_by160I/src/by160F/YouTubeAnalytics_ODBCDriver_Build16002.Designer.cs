namespace by160F {
    internal class CodedDriverError : Tvw {
        public CodedDriverError(int code, string message) : base(code, message) {}
    }

    internal class DriverError : Tvw {
        public DriverError() : base(0) {
        }

        public DriverError(int code, string message) : base(code, message) {
        }

        public DriverError(string message) : base(message) {
        }
    }
}
