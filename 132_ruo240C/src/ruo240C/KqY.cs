using System;

namespace ruo240C;

/// <summary>
/// The driver's error exception. It carries a numeric error number along with the message.
/// </summary>
internal class KqY : Exception
{
    /// <summary>
    /// Constructs a new exception.
    /// </summary>
    /// <param name="number">The error number for the error that occurred.</param>
    /// <param name="message">The error message for the error that occurred.</param>
    public KqY(int number, string message)
        : this(number, message, null)
    {
    }

    /// <summary>
    /// Constructs a new exception.
    /// </summary>
    /// <param name="number">The error number for the error that occurred.</param>
    /// <param name="message">The error message for the error that occurred.</param>
    /// <param name="innerException">The exception that is the cause of this exception.</param>
    public KqY(int number, string message, System.Exception innerException)
        : base(message, innerException)
    {
        // The number is stored privately, and this class exposes no accessor for it.
        errorNumber = number;
    }

    private int errorNumber;
}
