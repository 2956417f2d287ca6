/*
 * Declares two classes deriving from auP whose constructors pass their code and message arguments
 * unchanged to auP.
 */
using EvdeFen.Core;

namespace dfo150F {
  internal class DriverCodeException : auP {
    public DriverCodeException(int code, string message) : base(code, message) { }



  }
  internal class DriverException : auP {
    /// <summary>
    /// Supplies a fixed code of 0 and no message.
    /// </summary>
    public DriverException() : base(0) { }
    public DriverException(int code, string message) : base(code, message) {

    }

    public DriverException(string message) : base(message) { }
  }
}
