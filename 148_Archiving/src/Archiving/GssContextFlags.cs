/*
 * Holds the options one wrap or unwrap of a message reads and updates: a sequence number, the flag
 * returned by GetUsesChecksum, and a confidentiality flag. GssSecurityContext keeps one long-lived
 * instance for negotiated traffic and makes a fresh one for each challenge, while GssWrapHeader
 * sets the checksum flag and resets the sequence number to 0 whenever it reads a header.
 */
namespace Archiving
{
	/// <summary>
	/// Parameters used when wrapping and unwrapping messages
	/// </summary>
	internal class GssContextFlags
	{
		private int _WUM_ApRepSeqNum;
		private bool _WUM_DataIsTickgets;
		private bool _WUM_KIConf = false; // Client confidentiality
		/// <summary>
		/// Starts the sequence number at 0.
		/// </summary>
		public GssContextFlags(bool dataIsTicket) : this(0, dataIsTicket)
		{
		}
		/// <summary>
		/// Constructs a GssContextFlags object indicating the sequence number and
		/// whether or not data is a ticket.
		/// </summary>
		/// <param name="sequenceNumber">wrap sequence number.</param>
		/// <param name="dataIsTicket">indicates whether the wrap contains a ticket.</param>
		public GssContextFlags(int sequenceNumber, bool dataIsTicket)
		{
			_WUM_ApRepSeqNum = sequenceNumber;
			_WUM_DataIsTickgets = dataIsTicket;
		}
		/// <summary>
		/// Sets the ApRepSeqNum
		/// </summary>
		/// <param name="seqNum">SeqNum to set</param>
		public void SetFlags(int seqNum)
		{
			_WUM_ApRepSeqNum = seqNum;
		}
		public bool GetUsesChecksum()
		{
			return _WUM_DataIsTickgets;
		}
		public void SetUsesChecksum(bool dataIsTicket)
		{
			_WUM_DataIsTickgets = dataIsTicket;
		}
		public void SetConfidential(bool kiConfidentiality)
		{
			this._WUM_KIConf = kiConfidentiality;
		}
	}
}
