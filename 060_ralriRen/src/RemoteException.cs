/*
 * Declares two exception types whose constructors add no state or logic and only pass their
 * arguments on to BJV.
 */
namespace ralriRen {
    internal class RemoteCodeException : BJV {
	    public RemoteCodeException(int code, string message) : base(code, message) {}
	}

	internal class RemoteException : BJV {
	    /// <summary>
	    /// The parameterless form supplies 0 as the only argument to the BJV constructor.
	    /// </summary>
	    public RemoteException() : base(0) {}

	    public RemoteException(int code, string message) : base(code, message) {}
	    public RemoteException(string message) : base(message) {}
	}
}
