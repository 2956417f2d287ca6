/*
 * Filters trace messages by level and passes each formatted line to a ConnectionLogger. The lock
 * is static, so it is shared by every instance. Output happens only when the level is above zero
 * and the diagnostic buffer filled through AppendLength is not empty. Reset clears both, so
 * tracing stays off until SetLevel and AppendLength have been called.
 */
namespace Archiving
{
internal class TraceWriter
	{

	//Public Methods

	public TraceWriter(ConnectionLogger oTraceFile)
		{
		// Reset runs before the listener is set, so a new writer starts disabled.
		Reset();
		listener = oTraceFile;
		}

	public void Reset()
		{
		m_iTraceLevel = 0;
		m_oWreDiagnosticMessages.Clear();
		}

	public bool IsEnabled()
		{
		bool retval = m_iTraceLevel > 0 && m_oWreDiagnosticMessages.GetLength() > 0;
		return retval;
		}

	public void SetLevel(int sTraceLevel)
		{
		m_iTraceLevel = sTraceLevel;
		}

	public void SetCategory(string strFileName)
		{
		m_strTraceFileName = strFileName;
		}

	public int AppendLength(string sDiagMessageText)
		{
		int diagMsgKey = m_oWreDiagnosticMessages.Assign(sDiagMessageText);
		return diagMsgKey;
		}

	public void Flush()
		{
		}

	public void Write(int sTraceLevel, string strTrace, string strExtraData)
		{
		// A message is written when the set level is at least the message's level. Example: with
		// level 2, StatementExecutor's Write(2, "Statement", "Execute") is logged, but its
		// Write(3, "SQL", ...) is dropped.
		if (m_iTraceLevel >= sTraceLevel && m_oWreDiagnosticMessages.GetLength() > 0)
			{
			this.load(sTraceLevel, strTrace, strExtraData, "");
			}
		}

	public void WriteFormatted(int sTraceLevel, string strTrace, string strDiagnosticMessage, string[] strArray)
		{
		string strExtraData = StringUtil.Format(strDiagnosticMessage, strArray);
		this.Write(sTraceLevel, strTrace, strExtraData);
		}

	public void WriteWithNumber(int sTraceLevel, string strTrace, string strDiagnosticMessage, int sDiagnosticNumber)
		{
		if (m_iTraceLevel >= sTraceLevel && m_oWreDiagnosticMessages.GetLength() > 0)
			{
			PacketBuilder oExtraData = new PacketBuilder();
			oExtraData.AppendNumber(sDiagnosticNumber);
			// The number is converted to text and passed as the extra data, after the message.
			this.load(sTraceLevel, strTrace, strDiagnosticMessage, oExtraData.GetText());
			}
		}

	private void load(int sTraceLevel, string strTrace, string strDiagnosticMessage, string strExtraData)
		{
		if (m_iTraceLevel >= sTraceLevel && m_oWreDiagnosticMessages.GetLength() > 0)
			{
			PacketBuilder oLine = new PacketBuilder();
			// The line is trace name, one space, message, then extra data with no separator.
			// Example: Write(3, "SQL", "select 1") gives "SQL select 1".
			oLine.Append(strTrace);
			oLine.Append(" ");
			oLine.Append(strDiagnosticMessage);
			oLine.Append(strExtraData);
			doTrace(sTraceLevel, oLine.GetText());
			}
		}

	private void doTrace(int traceLevel, string msg)
		{
		bool lockTaken = false;
		object obj = syncRoot;
		try
			{
			// lockTaken ensures Exit runs only if Enter succeeded. A null listener drops the line
			// silently.
			System.Threading.Monitor.Enter(obj, ref lockTaken);
		if (listener != null)
			{
			listener.Log(traceLevel, LogEntry.SourceGeneral, msg, new object[0]);
			}
			}
		finally
			{
			if (lockTaken) System.Threading.Monitor.Exit(obj);
			}
		}


	//CLASS INSTANCE VARIABLES
	private int m_iTraceLevel;
	private string m_strTraceFileName;
	internal ConnectionLogger listener;
	private PacketBuilder m_oWreDiagnosticMessages = new PacketBuilder();

	private static readonly char[] rev_chars = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};

	private static readonly object syncRoot = new object();
	}
}
