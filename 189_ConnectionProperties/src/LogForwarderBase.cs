/*
 * Base class for the listeners. It forwards code, message, detail, progress, body, header, status
 * and data callbacks to the shared StorageContext sink, skipping each one when sink is null. Only
 * ReportCode, ReportStatus and ReportData also check IsSuppressed. ReportFlags and ReportPair
 * ignore their arguments.
 */
namespace ConnectionProperties
{
	internal abstract class LogForwarderBase
	{
		protected internal StorageContext sink;

		public LogForwarderBase(StorageContext sink)
		{
			this.sink = sink;
		}

		/// <summary>
		/// Never suppresses here. Every subclass override returns true only when its source is set
		/// and that source's hU() is false.
		/// </summary>
		protected internal virtual bool IsSuppressed()
		{
			bool suppressed = false;
			return suppressed;
		}

		public void ReportCode(int code)
		{
			bool skip = sink == null || IsSuppressed();
			if (!skip)
			{
				sink.cH(code);
			}
		}

		public void ReportMessage(int code, string message)
		{
			bool skip = sink == null;
			if (!skip)
			{
				sink.G(code, message);
			}
		}

		public void ReportFlags(int code, int value, bool[] flags)
		{
		}

		public void ReportPair(string name, string value)
		{
		}

		public void ReportDetail(int code, string name, string value)
		{
			bool skip = sink == null;
			if (!skip)
			{
				sink.G(code, name, value);
			}
		}

		public void ReportProgress(int direction, long done, long total, int percent)
		{
			bool skip = sink == null;
			if (!skip)
			{
				sink.k(direction, done, total, percent);
			}
		}

		public void WriteBody(byte[] data, string first, string second, string third, bool[] flags)
		{
			bool skip = sink == null;
			if (!skip)
			{
				sink.t(data, first, second, third, flags);
			}
		}

		public void WriteHeader(string text)
		{
			bool skip = sink == null;
			if (!skip)
			{
				sink.cg(text);
			}
		}

		public void ReportStatus(int status)
		{
			bool skip = sink == null || IsSuppressed();
			if (!skip)
			{
				sink.cl(status);
			}
		}

		public void ReportData(int direction, long offset, int length, byte[] data)
		{
			bool skip = sink == null || IsSuppressed();
			if (!skip)
			{
				sink.N(direction, offset, length, data);
			}
		}
	}
}
