/*
 * Gives one base type that satisfies a dozen callback interfaces with do-nothing defaults, so a
 * subclass overrides only the callbacks it needs and ignores the rest. Most members are empty
 * virtual methods. The few non-virtual ones are short forms that forward to a fuller virtual
 * overload and fill the missing arguments with null or false. Overriding the full overload
 * therefore also captures calls made through its short forms, but the short forms themselves
 * cannot be overridden.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace DataProvider
{
	internal abstract class EventSinkBase : IRowSink, IFileSink, IListSink, IColumnWriter, IResponseListener, IEventWriter, ILineWriter, IHeaderSink, IJournalWriter, ISchemaWriter, IDataWriter, IBlobWriter
	{
		/// <summary>
		/// This default and the others like it do nothing, so an event for an interface a subclass
		/// does not handle is dropped silently rather than failing.
		/// </summary>
		public virtual void OnFileHeader(string name, string path, int code, string type, long size, string date, string owner, string group, string permissions, bool isDirectory, bool isLink, int level)
		{
		}
		public virtual void OnRangeInfo(string text, int start, int end)
		{
		}
		public virtual void OnHeader(string first, string second, string third, string fourth)
		{
		}
		public virtual void OnBinaryChunk(byte[] data)
		{
		}
		public virtual void WriteNumbered(int number, string text)
		{
		}
		public virtual void WriteText(string text, int code, string description)
		{
		}
		public virtual void OnFieldInfo(string name, string value, string type, bool flag, int index)
		{
		}
		public virtual void OnBinaryBlock(byte[] data)
		{
		}
		/// <summary>
		/// Forwards to OnItemFull with a null path and isLink false. A subclass must override
		/// OnItemFull, not this method, to see these items.
		/// </summary>
		public void OnItemSimple(string name, bool isDirectory, long size, string date)
		{
			this.OnItemFull(null, name, isDirectory, size, date, false);
		}
		/// <summary>
		/// Forwards the same way as OnItemSimple but keeps the caller's path. isLink is always
		/// false on this route.
		/// </summary>
		public void OnItemDetails(string path, string name, bool isDirectory, long size, string date)
		{
			this.OnItemFull(path, name, isDirectory, size, date, false);
		}
		public virtual void OnItemFull(string path, string name, bool isDirectory, long size, string date, bool isLink)
		{
		}
		public virtual void SendHeader(int code, string text)
		{
		}
		public virtual void OnDocumentBegin(string first, string second, string third, string fourth, string fifth, string sixth, string seventh, bool flag)
		{
		}
		/// <summary>
		/// Reaches OnCodeDetails with null text and description, so overrides of OnCodeDetails must
		/// accept nulls.
		/// </summary>
		public void OnStep(int code)
		{
			this.OnCodeDetails(code, null, null);
		}
		public virtual void OnCodeDetails(int code, string text, string description)
		{
		}
		/// <summary>
		/// Routes to OnErrorDetails with null detail and source, so those overrides must accept
		/// nulls too.
		/// </summary>
		public void RecordMessage(int code, string message)
		{
			this.OnErrorDetails(code, message, null, null);
		}
		public virtual void OnErrorDetails(int code, string message, string detail, string source)
		{
		}
		public virtual void OnChunkFlags(int first, int second, bool[] flags)
		{
		}
		public virtual void OnStatusUpdate(string name, string value)
		{
		}
		public virtual void WriteTriple(int code, string name, string value)
		{
		}
		public virtual void OnInfo(string name, string value)
		{
		}
		public virtual void OnQuintet(string first, string second, string third, string fourth, string fifth)
		{
		}
		public virtual void OnRequestDetails(string first, string second, string third, long size, string fourth, string fifth, string sixth, string seventh, string eighth, bool firstFlag, bool secondFlag)
		{
		}
		public virtual void OnIdentity(int code, string text)
		{
		}
		public virtual void OnResponseDetails(int code, string first, string second, long size, string third, string fourth, string fifth)
		{
		}
		public virtual void OnText(string text)
		{
		}
		public virtual void OnMessage(string name, string value)
		{
		}
		public virtual void OnProgress(int direction, long current, long total, int percent)
		{
		}
		public virtual void SetFlags(string text, bool[] flags)
		{
		}
		public virtual void OnEntryRecord(string first, string second, string third, int code, string fourth, long size, string fifth)
		{
		}
		public virtual void OnLines(string[] lines)
		{
		}
		public virtual void OnPairC(string first, string second, string third, string[] values, bool flag)
		{
		}
		public virtual void OnBytesRecord(byte[] data, string first, string second, string third, string fourth, string fifth, bool[] flags)
		{
		}
		public virtual void OnSingleText(string text)
		{
		}
		public virtual void HandleSslData(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
		}
		public virtual void LogConnectionMessage(string message)
		{
		}
		public virtual void WriteHeader(string first, string second, string third, string fourth, string fifth, bool flag)
		{
		}
		public virtual void OnCodeRecord(string first, string second, string third, int code)
		{
		}
		/// <summary>
		/// This one-argument OnProgress does not reach the four-argument OnProgress above. It
		/// passes the percent to OnNumberDetails with null text and description, so overriding
		/// OnProgress(int, long, long, int) does not capture these calls.
		/// </summary>
		public void OnProgress(int percent)
		{
			OnNumberDetails(percent, null, null);
		}
		public virtual void OnNumberDetails(int number, string text, string description)
		{
		}
		public virtual void WriteEncoded(string text, int code, string description)
		{
		}
		/// <summary>
		/// Forwards to OnChunkDetails with null strings and a null flags array, while direction,
		/// position, length and data pass through unchanged. An override of OnChunkDetails must
		/// therefore cope with null flags.
		/// </summary>
		public void OnData(int direction, long position, int length, byte[] data)
		{
			OnChunkDetails(direction, null, null, position, length, data, null);
		}
		public virtual void OnChunkDetails(int direction, string first, string second, long position, int length, byte[] data, bool[] flags)
		{
		}
		public virtual void OnDocumentProgress(string first, string second, string third, long size, string fourth, string fifth)
		{
		}
	}
}
