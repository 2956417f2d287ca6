namespace ConnectionProperties
{

/// <summary>
/// Holds a name together with the client processor it belongs to. </summary>
internal sealed class TransferSnapshot : CertificateItemBase
{

	//////////////////////////////////////////////////////////////////////////
	//		Protected or Public Variables
	//////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// The name of the entry. </summary>
	public string Name = "";

	/// <summary>
	/// The client processor of the entry. </summary>
	public SessionChannel Session = null;

	/// <summary>
	/// The rank of the entry. </summary>
	public int Rank = 0;

	//////////////////////////////////////////////////////////////////////////
	//		Public Methods
	//////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Creates a new instance. </summary>
	public TransferSnapshot(string c, SessionChannel p) : base()
	{
		// Rank is not set here and stays 0.
		Name = c;
		this.Session = p;
	}

	/// <summary>
	/// Returns a clone of this instance. </summary>
	/// <returns> a clone of this instance </returns>
	public override object Clone()
	{
		// clone myself
		TransferSnapshot c = new TransferSnapshot(Name, this.Session);

		return c;
	}

}

}
