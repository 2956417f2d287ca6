namespace frp240r
{
internal class FrontendMessageType : frp240r.MessageType
{
	/// <summary>
	/// Codes are given as one-character strings; r and the nested commands use a byte 0 because
	/// they have no type letter.
	/// </summary>
	public static FrontendMessageType K = new FrontendMessageType("0");
	public static FrontendMessageType r = new FrontendMessageType(0);
	public static FrontendMessageType G = new FrontendMessageType("Q"); //kClientCommand_Query
	public static FrontendMessageType l = new FrontendMessageType("P"); //kClientCommand_Parse
	public static FrontendMessageType J = new FrontendMessageType("p");
	/// <summary>
	/// SSL handshake and cancel requests share code 0, so they override ToString to stay distinct.
	/// </summary>
	public static FrontendMessageType F = new SslHandshakeCommand();
	public static FrontendMessageType Q = new FrontendMessageType("S");
	public static FrontendMessageType i = new FrontendMessageType("H");
	public static FrontendMessageType y = new FrontendMessageType("B");
	public static FrontendMessageType X = new FrontendMessageType("D");
	public static FrontendMessageType T = new FrontendMessageType("E");
	public static FrontendMessageType b = new FrontendMessageType("C");
	public static FrontendMessageType C = new FrontendMessageType("d");
	public static FrontendMessageType m = new FrontendMessageType("c");
	public static FrontendMessageType U = new FrontendMessageType("f");
	public static FrontendMessageType o = new FrontendMessageType("X");
	public static FrontendMessageType S = new FrontendMessageType("i");
	public static FrontendMessageType w = new CancelRequestCommand();

	private FrontendMessageType(string c) : base(c)
	{
	}

	protected internal FrontendMessageType(byte c) : base(c)
	{
	}

	public override string ToString()
	{
		// The name is looked up in table 0 of dsv by the code value, so each code must be in range
		// there.
		return MessageType.dsv[0][d()];
	}

	sealed class CancelRequestCommand : frp240r.FrontendMessageType
	{
		public CancelRequestCommand() : base(0)
		{
		}

		public override string ToString()
		{
			return "(->) CancelRequest";
		}
	}

	sealed class SslHandshakeCommand : frp240r.FrontendMessageType
	{
		public SslHandshakeCommand() : base(0)
		{
		}

		public override string ToString()
		{
			string name = "(->) SSLHandshake"; //SSLHandshake - Ask server whether it wants to handshake
			return name;
		}
	}
}
}
