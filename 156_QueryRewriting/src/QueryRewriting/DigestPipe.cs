/*
 * Feeds the text of the last stage of a CanonicalWriter pipeline into a DigestEngine, counts its
 * bytes, and on finish writes the digest into DigestOutput. SetHashAlgorithm has to run before
 * data arrives so the engine is set to the chosen hash. ReportDigest then logs each processor's
 * input, the captured last output and the digest value.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting
{
	internal sealed class DigestPipe : CanonicalWriter
	{
		private DigestEngine digest;
		private long byteCount;
		private TextBuilder2 hashAlgorithm = new TextBuilder2();
		private TextBuilder2 lastOutput = new TextBuilder2();

		public DigestPipe()
		{
			this.digest = new DigestEngine(null, new object());
			this.digest.J(false);
			this.byteCount = 0L;
		}

		public void SetHashAlgorithm(string algorithm)
		{
			this.hashAlgorithm.V(algorithm);
			// Only SHA1, SHA256 and SHA512 are accepted, each with its own k() setting; any other
			// name raises PgpException 602 with the name in the message.
			if (this.hashAlgorithm.yU("SHA1"))
				this.digest.k(0);
			else if (this.hashAlgorithm.yU("SHA256"))
				this.digest.k(2);
			else if (this.hashAlgorithm.yU("SHA512"))
			{
				this.digest.k(4);
			}
			else
			{
				TextBuilder2 message = new TextBuilder2();
				message.V("The hash algorithm '{0}' is not supported.");
				message.A("{0}", algorithm);
				throw new PgpException(602, message.b());
			}
		}

		/// <summary>
		/// Lets a caller put the running count back, for example to 0, before a new message is
		/// digested.
		/// </summary>
		public void SetByteCount(long count)
		{
			this.byteCount = count;
		}

		public long GetByteCount()
		{
			long count = this.byteCount;
			return count;
		}

		public override void ProcessData(int index, string text)
		{
			// Only the index b() - 1 is consumed here: its bytes are added to byteCount and fed
			// with false, so more text may follow. Every other index goes to the base pipeline.
			if (index == this.b() - 1)
			{
				this.CaptureOutput(text);
				byte[] data = StringHelper2.aY(text);
				this.byteCount += data.Length;
				this.digest.D(data, false);
			}
			else
				base.ProcessData(index, text);
		}

		public override void FinishDigest(int index)
		{
			if (index == this.b() - 1)
			{
				// An empty chunk passed with true closes the digest after all the text has been
				// fed.
				this.digest.D(new byte[0], true);
				DigestOutput.V(StringHelper2.aU(StringHelper2.R(this.digest.W())));
			}
			else
				base.FinishDigest(index);
		}

		protected internal override void ReportDigest()
		{
			if (this.t() == null)
				return;
			base.l(Ne("The digest method of the pipe is {0}.", this.hashAlgorithm.b()));
			base.l(Nm("There are {0} XML processors.", this.j.Count));
			for (int index = 0; index < this.j.Count; ++index)
			{
				XmlProcessorBase processor = (XmlProcessorBase)this.j[index];
				base.l(Nm("Input for processor {0}:", index));
				base.l(processor.m());
				processor.F("");
			}
			this.H("Output for the last processor:");
			this.H(this.lastOutput.b());
			base.l("The digest value of the pipe:");
			base.l(DigestOutput.b());
			// lastOutput is emptied after reporting, so the next run's capture starts fresh.
			this.lastOutput.c();
		}

		private void CaptureOutput(string text)
		{
			// Capture happens only when t() exists and its dPj() is 3; otherwise lastOutput stays
			// empty.
			if (this.t() == null || this.t().dPj() != 3)
				return;
			this.lastOutput.R(text);
		}
	}
}
