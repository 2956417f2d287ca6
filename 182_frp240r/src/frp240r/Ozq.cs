namespace frp240r
{
//messages
internal sealed class Ozq : frp240r.MessageType
{
	private Ozq(string c) : base(c)
	{
	}

	private Ozq(byte c) : base(c)
	{
	}

	public override string ToString()
	{
		// Server message names come from table 1 of dsv, indexed by the code value.
		string name = MessageType.dsv[1][(int)d()];
		return name;
	}

	public static Ozq K = new Ozq("E"); //ErrorResponse
	public static Ozq r = new Ozq("R"); //authentication
	public static Ozq G = new Ozq("S"); //ParameterStatus (after backend start-up or SetRuntimeParameter command)
	public static Ozq l = new Ozq("K"); //BackendKeyData (after backend start-up)
	public static Ozq J = new Ozq("n"); //kNoData
	public static Ozq F = new Ozq("N"); //NoticeResponse
	public static Ozq Q = new Ozq("I"); //EmptyQueryResponse
	public static Ozq i = new Ozq("t"); //ParameterDescription
	public static Ozq y = new Ozq("T"); //RowDescription
	public static Ozq X = new Ozq("D"); //DataRow
	public static Ozq T = new Ozq("C"); //CommandComplete
	public static Ozq b = new Ozq("Z"); //Idle (and ready) command state
	public static Ozq C = new Ozq("1"); //ParseComplete
	public static Ozq m = new Ozq("2"); //BindComplete
	public static Ozq U = new Ozq("3"); //CloseComplete
	public static Ozq o = new Ozq("s"); //PortalSuspended
	public static Ozq S = new Ozq("G"); //CopyInResponse
	public static Ozq w = new Ozq("z");
	/// <summary>
	/// This is the one message built from a byte value rather than a letter.
	/// </summary>
	public static Ozq N = new Ozq(1);
}
}
