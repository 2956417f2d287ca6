/*
 * Routes error, signature-info and header-parameter notifications to an ILogSink2 listener instead
 * of the base JwsEventHandler; without one, they are dropped.
 */
namespace Archiving
{
	internal sealed class ForwardingJwsProcessor:JwsProcessor
	{
		private ILogSink2 logSink;
		public ForwardingJwsProcessor(object listener, object owner):base(listener, owner)
		{
			if (listener is ILogSink2)
			{
				this.logSink = (ILogSink2)listener;
			}
		}
		/// <summary>
		/// These overrides replace the base forwarding, so a listener that is also a
		/// JwsEventHandler receives nothing through that interface.
		/// </summary>
		public override void ReportError(int code, string description)
		{
			if (this.logSink != null)
			{
				this.logSink.OnError(code, description);
			}
		}
		public override void NotifyResult(string keyId, string algorithm)
		{
			if (this.logSink != null)
			{				
				this.logSink.OnSignatureInfo(keyId, algorithm);
			}
		}
		public override void NotifyParameter(string name, string value, int valueType)
		{
			if (this.logSink != null)
			{
                this.logSink.OnHeaderParam(name, value, valueType);				
			}
		}
	}
}
