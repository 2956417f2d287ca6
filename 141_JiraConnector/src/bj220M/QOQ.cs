using System;
namespace bj220M
{
  /// <summary>
  /// No more channels is stated in the message and the supplied root cause.
  /// </summary>
  sealed class QOQ : QOi
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="QOQ"/> class.
    /// </summary>
    /// <param name="a">
    /// The root cause.
    /// </param>
    public QOQ(System.Exception a) : base("Cluster", "No more channels.", a)
    {
    }
  }
}
