namespace DataProvider {
  /// <summary>
  /// Represents a exception within the cluster infrastructure that cause specific reasons.
  /// </summary>
  internal class LabeledException : System.Exception {

    /// <summary>
    /// The label or identifier of the exception.
    /// </summary>
    private string label;

    /// <summary>
    /// Holds the label followed by " -- " and the message; a null label leaves just " -- " and the
    /// message.
    /// </summary>
    private string errorMessage;

    /// <summary>
    /// Initializes a new instance of the <see cref="LabeledException" /> class.
    /// </summary>
    /// <param name="label">The label or identifier of the exception.</param>
    /// <param name="msg">The reason of the exception.</param>
    public LabeledException(string label, string msg)
      : base(msg) {
      this.label = label;

      /* prefix message */
      this.errorMessage = (label == null ? "" : label) + " -- " + msg;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LabeledException" /> class.
    /// </summary>
    /// <param name="label">The label or identifier of the exception.</param>
    /// <param name="msg">The reason of the exception.</param>
    /// <param name="cause">The root of the exception.</param>
    public LabeledException(string label, string msg, System.Exception cause)
      : base(msg, cause) {
      this.label = label;

      /* prefix message */
      this.errorMessage = (label == null ? "" : label) + " -- " + msg;
    }
  }

  /// <summary>
  /// Represents an exception when the max amount of communication attempts has been tried.
  /// </summary>
  internal sealed class NoMoreChannelsException : LabeledException {

    /// <summary>
    /// Initializes a new instance of the <see cref="NoMoreChannelsException"/> class.
    /// </summary>
    /// <param name="cause">The root exception.</param>
    public NoMoreChannelsException(System.Exception cause) : base("Cluster", "No more channels.", cause) {
    }
  }
}
