namespace rno150J
{
/// <summary>
/// The packet written back to the client, just a byte array.<br>
/// This packet is an container for server -> client result.<br>
/// </summary>
internal class XZJ
{
	// an array to hold all the cells information
    private XFU<byte[]>		cells;

	/// <summary>
	/// Default constructor, constructs the instance of this class.
	/// </summary>
	public XZJ()
	{
		// Starts with no cells; the list only grows.
		cells = new XFU<byte[]>();
	}
}
}
