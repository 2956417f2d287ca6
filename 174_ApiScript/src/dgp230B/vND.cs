using dgp230B;

namespace dgp230B {
  /// <summary>
  /// Represents the OP_MSG message.
  /// </summary>
  internal sealed class vND : vNX {

    /// <summary>
    /// A public constructor.
    /// </summary>
    /// <param name="m">the message</param>
    /// <param name="items">the items</param>
    public vND(MessageHeader m, int items)
        : base(m) {
    }
  }
}
