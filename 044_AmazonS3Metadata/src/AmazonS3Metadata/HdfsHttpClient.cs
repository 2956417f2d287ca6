/*
 * Sets up the HDFS HTTP request and chooses where its response goes. QCs picks the response
 * handler: a StreamingResponseWriter over the given FileSink in file mode, otherwise a gks,
 * attached to this client through zE when throughStream is set. In file mode Qb hands each chunk
 * to that writer; otherwise it defers to the base class.
 */
using System;

namespace AmazonS3Metadata
{
	internal class HdfsHttpClient : RequestHandlerBase
	{
		private bool writeToFile;
		private FileSink fileSink;
		private bool throughStream = false;

		public HdfsHttpClient()
		{
		}

		public HdfsHttpClient(IActionContext context)
			: base(context)
		{
		}

		/// <summary>
		/// Q and the flag are set before QCs because QCs reads them to choose P.
		/// </summary>
		public HdfsHttpClient(IActionContext context, bool throughStream_)
		{
			Q = context;
			this.throughStream = throughStream_;
			P = QCs();
		}

		public HdfsHttpClient(IActionContext context, FileSink writeToFileSink)
		{
			Q = context;
			this.writeToFile = true;
			this.fileSink = writeToFileSink;
			P = QCs();
		}

		public override void zp(string text)
		{
			if (Y == null)
			{
				Y = new gkk();
			}
			Y.V(Q.OA());
			Y.eB(text);
			Y.IK(true);
			QCk();
			// A token value goes to IV as a Bearer string; a Negotiate or Kerberos AuthScheme,
			// matched through ks, passes true to YI.
			if (!ResponseDecoder.JJ(Q.pk("token")))
			{
				Y.IV("Bearer " + Q.pk("token"));
			}
			if (ResponseDecoder.ks(Q.pk("AuthScheme"), "Negotiate") || ResponseDecoder.ks(Q.pk("AuthScheme"), "Kerberos"))
			{
				Y.YI(true);
			}
		}

		public override IResponseHandler QCs()
		{
			if (!this.writeToFile)
			{
				gks handler = new gks(Q, true);
				if (this.throughStream)
				{
					handler.zE(this);
				}
				return handler;
			}
			else
			{
				return new HdfsHttpClient.StreamingResponseWriter(Q, this.fileSink);
			}
		}

		public override void Qb(int intCount, long longBytes, int chunkSize, byte[] chunkBytes)
		{
			if (this.writeToFile)
			{
				try
				{
					if (this.hkv.M() < this.e())
					{
						this.hkv.u(chunkBytes);
					}
					((StreamingResponseWriter)P).WriteChunk(chunkBytes, 0, chunkBytes.Length);
				}
				catch (Exception e)
				{
					// A write failure is kept in hku instead of leaving Qb.
					hku = e;
				}
				return;
			}
			base.Qb(intCount, longBytes, chunkSize, chunkBytes);
		}

		private sealed class StreamingResponseWriter : gkL
		{
			private FileSink sink;

			public StreamingResponseWriter(IActionContext context, FileSink throughFile_)
				: base(context)
			{
				this.R(false);
				this.sink = throughFile_;
			}

			public void WriteChunk(byte[] bytes, int offset, int len)
			{
				this.sink.bb(bytes, offset, len);
			}
		}
	}
}
