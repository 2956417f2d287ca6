/*
 * Sends text through a chain of XML processors inherited from CanonicalWriter and hashes whatever
 * reaches the last one. SetDigestAlgorithm picks the hash. For the last index, ProcessData counts
 * the bytes and feeds them to the hasher, and FinishData closes the hash and stores a value
 * derived from its result in H. Every other index is handled by the base class. SetByteCount can
 * preset byteCount, and each hashed chunk adds to it.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	///	The DigestPipe class.
	/// </summary>
	/// ----------------------------------------------------------------------------------
	internal sealed class DigestPipe : CanonicalWriter
	{
		private EncodingWriter hasher;
		private TextBuffer digestMethod = new TextBuffer();
		private TextBuffer lastOutput = new TextBuffer();
		private long byteCount;
		
		public DigestPipe() : base()
		{
			this.hasher = new EncodingWriter(null, new object());
			this.hasher.o(false);
			this.byteCount = 0;
		}
		
		/// <summary>
		/// Accepts only SHA1, SHA256 and SHA512, tested with IB in that order. Any other name
		/// throws As4Exception with code 602 and the name in the message.
		/// </summary>
		public void SetDigestAlgorithm(string algorithm)
		{
			this.digestMethod.k(algorithm);
			bool notMatched = !this.digestMethod.IB("SHA1");
			if (!notMatched)
			{
				this.hasher.u(0);
			}
			else
			{
				notMatched = !this.digestMethod.IB("SHA256");
				if (!notMatched)
				{
					this.hasher.u(2);
				}
				else
				{
					notMatched = !this.digestMethod.IB("SHA512");
					if (!notMatched)
					{
						this.hasher.u(4);
					}
					else
					{
						TextBuffer message = new TextBuffer();
						message.k("The hash algorithm '{0}' is not supported.");
						message.t("{0}", algorithm);
						throw new As4Exception(602, message.L());
					}
				}
			}
		}
		
		public void SetByteCount(long count)
		{
			this.byteCount = count;
		}
		
		public override void ProcessData(int index, string text)
		{
			// Only an index equal to h() - 1 is hashed; lower indexes go on through the chain.
			bool isLast = index == this.h() - 1;
			if (isLast)
			{
				this.RecordOutput(text);
				byte[] bytes = StringHelper.qI(text);
				// Adds the length of the byte array from qI, not the length of the string.
				this.byteCount += bytes.Length;
				this.hasher.t(bytes, false);
			}
			else
			{
				base.ProcessData(index, text);
			}
		}
		
		public override void FinishData(int index)
		{
			bool isLast = index == this.h() - 1;
			if (isLast)
			{
				// A final call with an empty array and true closes the hash after all chunks have
				// been fed in.
				byte[] empty = new byte[0];
				this.hasher.t(empty, true);
				((CanonicalWriter)this).H.k(StringHelper.qp(StringHelper.j(this.hasher.Vpc())));
			}
			else
			{
				base.FinishData(index);
			}
		}
		
		public long GetByteCount()
		{
			return this.byteCount;
		}
		
		/// <summary>
		/// Does nothing without a logger. Otherwise it logs the digest method, each processor's
		/// input, the last processor's output and the digest value. It then clears each processor's
		/// input and lastOutput, so a later call shows only what arrived since this one.
		/// </summary>
		protected internal override void DumpDebugInfo()
		{
			bool noLogger = ((CanonicalWriter)this).W() == null;
			if (noLogger)
			{
				return;
			}
			
			string methodLine = ((CanonicalWriter)this).ON("The digest method of the pipe is {0}.", this.digestMethod.L());
			((CanonicalWriter)this).W(methodLine);
			string countLine = ((CanonicalWriter)this).OE("There are {0} XML processors.", ((CanonicalWriter)this).jtl.Count);
			((CanonicalWriter)this).W(countLine);
			
			for (int index = 0; index < ((CanonicalWriter)this).jtl.Count; index++)
			{
				XmlNamespaceFilter processor = (XmlNamespaceFilter)((CanonicalWriter)this).jtl[index];
				string inputLine = ((CanonicalWriter)this).OE("Input for processor {0}:", index);
				((CanonicalWriter)this).W(inputLine);
				string input = ((XmlStreamProcessor)processor).GetInputXml();
				((CanonicalWriter)this).W(input);
				processor.SetInputXml("");
			}
			
			((CanonicalWriter)this).t("Output for the last processor:");
			((CanonicalWriter)this).t(this.lastOutput.L());
			
			((CanonicalWriter)this).W("The digest value of the pipe:");
			((CanonicalWriter)this).W(((CanonicalWriter)this).H.L());
			
			this.lastOutput.v();
		}
		
		private void RecordOutput(string text)
		{
			// lastOutput grows only at log level 3, so at any other level it stays empty.
			bool isVerbose = ((CanonicalWriter)this).W() != null && ((CanonicalWriter)this).W().GetLogLevel() == 3;
			if (!isVerbose)
			{
				return;
			}
			
			this.lastOutput.B(text);
		}
	} // class DigestPipe
} // namespace QueryRewriting
