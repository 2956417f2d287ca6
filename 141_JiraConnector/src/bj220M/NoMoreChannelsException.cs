using System;
namespace bj220M
{
  /// <summary>
  /// No more channels is stated in the message and the supplied root cause.
  /// </summary>
  sealed class NoMoreChannelsException : ClusterException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="NoMoreChannelsException"/> class.
    /// </summary>
    /// <param name="a">
    /// The root cause.
    /// </param>
    public NoMoreChannelsException(System.Exception a) : base("Cluster", "No more channels.", a)
    {
    }
  }
}
