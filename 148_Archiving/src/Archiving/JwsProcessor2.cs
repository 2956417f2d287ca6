/*
 * Subclass of JweEncryptor whose three event hooks go to an ILogSink2 when the first constructor
 * argument implements it. Otherwise the hooks do nothing, and the inherited Listener never
 * receives these events.
 */
namespace Archiving
{
	/// <summary>
	///サービス ビジネスクラスです。
	/// </summary>
	internal sealed class JwsProcessor2 : JweEncryptor
	{

		#region 内部変数
		private ILogSink2 logSink;
		#endregion

		public JwsProcessor2(object i, object context)
			: base(i, context)
		{	//コンストラクタ
			if (i is ILogSink2)
			{
				logSink = (ILogSink2)i;
			}
		}
		public override void l(int d, string e)
		{
			if (null != logSink)
			{
				logSink.EF(d, e);
			}
		}
		public override void ReportInfo(string sf, string sv)
		{
			if (null != logSink)
			{
				logSink.Eo(sf, sv);
			}
		}
		public override void ReportProgress(string vf, string vv, int vd)
		{
			if (null != logSink)
			{
				logSink.Ta(vf, vv, vd);
			}
		}
	}
}
