namespace frp240r
{
//messages
internal sealed class BackendMessageType : frp240r.MessageType
{
	private BackendMessageType(string c) : base(c)
	{
	}

	private BackendMessageType(byte c) : base(c)
	{
	}

	public override string ToString()
	{
		// Server message names come from table 1 of dsv, indexed by the code value.
		return MessageType.dsv[1][d()];
	}

	public static BackendMessageType K = new BackendMessageType("E"); //ErrorResponse
	public static BackendMessageType r = new BackendMessageType("R"); //authentication
	public static BackendMessageType G = new BackendMessageType("S"); //ParameterStatus (after backend start-up or SetRuntimeParameter command)
	public static BackendMessageType l = new BackendMessageType("K"); //BackendKeyData (after backend start-up)
	public static BackendMessageType J = new BackendMessageType("n"); //kNoData
	public static BackendMessageType F = new BackendMessageType("N"); //NoticeResponse
	public static BackendMessageType Q = new BackendMessageType("I"); //EmptyQueryResponse
	public static BackendMessageType i = new BackendMessageType("t"); //ParameterDescription
	public static BackendMessageType y = new BackendMessageType("T"); //RowDescription
	public static BackendMessageType X = new BackendMessageType("D"); //DataRow
	public static BackendMessageType T = new BackendMessageType("C"); //CommandComplete
	public static BackendMessageType b = new BackendMessageType("Z"); //Idle (and ready) command state
	public static BackendMessageType C = new BackendMessageType("1"); //ParseComplete
	public static BackendMessageType m = new BackendMessageType("2"); //BindComplete
	public static BackendMessageType U = new BackendMessageType("3"); //CloseComplete
	public static BackendMessageType o = new BackendMessageType("s"); //PortalSuspended
	public static BackendMessageType S = new BackendMessageType("G"); //CopyInResponse
	public static BackendMessageType w = new BackendMessageType("z");
	/// <summary>
	/// This is the one message built from a byte value rather than a letter.
	/// </summary>
	public static BackendMessageType N = new BackendMessageType(1);
}
}
