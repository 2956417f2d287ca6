namespace frp240r
{
internal class Ozi : frp240r.MessageType
{
	/// <summary>
	/// Codes are given as one-character strings; r and the nested commands use a byte 0 because
	/// they have no type letter.
	/// </summary>
	public static Ozi K = new Ozi("0");
	public static Ozi r = new Ozi(0);
	public static Ozi G = new Ozi("Q"); //kClientCommand_Query
	public static Ozi l = new Ozi("P"); //kClientCommand_Parse
	public static Ozi J = new Ozi("p");
	/// <summary>
	/// SSL handshake and cancel requests share code 0, so they override ToString to stay distinct.
	/// </summary>
	public static Ozi F = new SslHandshakeCommand();
	public static Ozi Q = new Ozi("S");
	public static Ozi i = new Ozi("H");
	public static Ozi y = new Ozi("B");
	public static Ozi X = new Ozi("D");
	public static Ozi T = new Ozi("E");
	public static Ozi b = new Ozi("C");
	public static Ozi C = new Ozi("d");
	public static Ozi m = new Ozi("c");
	public static Ozi U = new Ozi("f");
	public static Ozi o = new Ozi("X");
	public static Ozi S = new Ozi("i");
	public static Ozi w = new CancelRequestCommand();

	private Ozi(string c) : base(c)
	{
	}

	protected internal Ozi(byte c) : base(c)
	{
	}

	public override string ToString()
	{
		// The name is looked up in table 0 of dsv by the code value, so each code must be in range
		// there.
		string name = MessageType.dsv[0][(int)d()];
		return name;
	}

	sealed class CancelRequestCommand : frp240r.Ozi
	{
		public CancelRequestCommand() : base((byte)0)
		{
		}

		public override string ToString()
		{
			string name = "(->) CancelRequest";
			return name;
		}
	}

	sealed class SslHandshakeCommand : frp240r.Ozi
	{
		public SslHandshakeCommand() : base((byte)0)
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
