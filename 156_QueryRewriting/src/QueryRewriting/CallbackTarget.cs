/*
 * Hands each formatted entry to an optional LogWriter supplied at construction. With no writer,
 * entries are dropped, and starting or stopping does nothing.
 */
namespace QueryRewriting
{
	internal sealed class CallbackTarget : BatchingLogSink
	{
		private LogWriter provider;

		public CallbackTarget(string fileName, string prefix, RowValues providerFS, LogWriter provider) : base(fileName, prefix, providerFS)
		{
			this.provider = provider;
		}

		protected internal override void WriteEntry(int type, string s, bool flush)
		{
			if (this.provider != null)
			{
				this.provider.Log(type, s);
			}
		}

		protected internal override void OnStop()
		{
		}

		protected internal override void OnStart()
		{
		}
	}
}
