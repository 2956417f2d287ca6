using System;
namespace bj220M
{
  /// <summary>
  /// Base class for all kinds of cluster-related exceptions, connection closed etc.
  /// </summary>
  class ClusterException : System.Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ClusterException"/> class.
    /// </summary>
    /// <param name="detail">
    /// The detail for this exception.
    /// </param>
    /// <param name="message">
    /// The static message for this exception.
    /// </param>
    public ClusterException(string detail, string message) : base(message)
    {
      this.detail = detail;
      // A null detail becomes an empty string, giving " -- message" rather than "null -- message".
      fullMessage = (null == detail ? "" : detail) + " -- " + message;
    }
    
    /// <summary>
    /// Initializes a new instance of the <see cref="ClusterException"/> class.
    /// </summary>
    /// <param name="detail">
    /// The detail for this exception.
    /// </param>
    /// <param name="message">
    /// The static message for this exception.
    /// </param>
    /// <param name="cause">
    /// The original exception before exception chaining.
    /// </param>
    public ClusterException(string detail, string message, System.Exception cause) : base(message, cause)
    {
      this.detail = detail;
      fullMessage = (null == detail ? "" : detail) + " -- " + message;
    }
    
    /// <summary>
    /// Holds the detailed cause for the exception, if any. DBMS related root cause.
    /// </summary>
    private string detail = null;
    
    /// <summary>
    /// The detail and the message combined.
    /// </summary>
    private string fullMessage = null;
  }
}
