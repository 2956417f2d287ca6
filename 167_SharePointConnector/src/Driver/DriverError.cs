namespace Driver {
    internal sealed class DriverError : DriverErrorBase {
         
         /// <summary>
         /// Passes the code and message unchanged to the DriverErrorBase constructor and adds no
         /// state of its own.
         /// </summary>
         public DriverError(int code, string message) : base(code, message) {
         }
    }
}
