/*
 * Base for the stages that transform data: each coder holds one list of input sources and one of
 * output sinks, sized from its CoderInfo, and subclasses do the work in Code(). Sources and sinks
 * are attached through SetInputStream and SetOutputStream before Code runs. CreateCoder maps a
 * method id from a CoderInfo to a concrete encoder or decoder and hands it the stored property
 * bytes.
 */
using System;

namespace Archiving {
	internal abstract class Coder {
		private CoderInfo info;

		protected internal InputSourceList inputProperties = new InputSourceList();

		protected internal OutputSinkList outputProperties = new OutputSinkList();

		protected internal string codecName;

		protected internal Coder(CoderInfo f) {
			SetInfo(f);
		}

		protected internal Coder(long coderId) {
			CoderInfo coderInfo = CoderInfo.FromMethodId(coderId);
			if (coderInfo == null) {
				throw new ProtocolException("Not supported coder id:" + coderId);
			}
			SetInfo(coderInfo);
		}

		/// <summary>
		/// Must run before streams are attached, since it sizes the lists that Set indexes into.
		/// </summary>
		public void SetInfo(CoderInfo f) {
			info = f;
			outputProperties.SetSize(f.numOutStreams);
			inputProperties.SetSize(f.numInStreams);
		}

		public CoderInfo GetInfo() {
			return info;
		}

		public virtual void SetInputStream(int index, IStreamSource src) {
			inputProperties.Set(index, src);
		}

		public virtual void SetOutputStream(int index, IStreamSink streamSize) {
			outputProperties.Set(index, streamSize);
		}

		public IStreamSink GetOutputFolder(int index) {
			IStreamSink streamSize = outputProperties.Get(index);
			return streamSize;
		}

		public IStreamSource GetInputStream(int index) {
			IStreamSource stream = inputProperties.Get(index);
			return stream;
		}

		/// <summary>
		/// Throws when an output sink with a positive declared size received fewer bytes; a size of
		/// 0 or less is not checked. For example, a declared size of 100 with 80 written fails.
		/// </summary>
		public void CheckFolderSizes() {
			for (int i = 0; i < outputProperties.Count(); i++) {
				IStreamSink streamSize = outputProperties.Get(i);
				long num = streamSize.GetSize();
				if ((num > 0) && (streamSize.GetWrittenSize() < num)) {
					throw new ProtocolException("Code error");
				}
			}
		}

		public virtual byte[] GetProperties() {
			byte[] array = new byte[0];
			return array;
		}

		public virtual void SetProperties(byte[] properties) {
		}

		public abstract void Code();

		public virtual bool SupportsFilter() {
			return false;
		}

		public virtual void SetCodecName(string str) {
			codecName = str;
		}

		/// <summary>
		/// Falls back to 1 if the output list is absent.
		/// </summary>
		public int GetStreamCount() {
			if (outputProperties != null) {
				return outputProperties.Count();
			}
			return 1;
		}

		/// <summary>
		/// Ids without a matching branch leave the result null; encoderMode picks the encoding or
		/// decoding variant, and the CoderInfo's properties are applied only when a coder was
		/// created.
		/// </summary>
		public static Coder CreateCoder(CoderInfo f, bool encoderMode) {
			Coder coder = null;
			if (f.methodId == 196865L) {
				if (encoderMode) {
					coder = new LzmaEncodingCoder();
				}
				else {
					coder = new LzmaDecodingCoder();
				}
			}
			else if (f.methodId == 33L) {
				if (encoderMode) {
					coder = new Lzma2EncodingCoder();
				}
				else {
					coder = new Lzma2DecodingCoder();
				}
			}
			else if (f.methodId == 197633L) { }
			else if (f.methodId == 50528515L) {
				FilterCoder filterCoder = new FilterCoder(encoderMode, f);
				coder = filterCoder;
			}
			else if (f.methodId == 3L) {
				FilterCoder filterCoder = new FilterCoder(encoderMode, f);
				coder = filterCoder;
			}
			else if (f.methodId == 262658L) {
				BZip2Coder bzip2Coder = new BZip2Coder(encoderMode);
				coder = bzip2Coder;
			}
			else if (f.methodId == 0L) {
				CopyCoder copyCoder = new CopyCoder();
				coder = copyCoder;
			}
			else if (f.methodId == 262408L) {
				DeflateCoder deflateCoder = new DeflateCoder(encoderMode);
				coder = deflateCoder;
			}
			else if (f.methodId == 116459265L) {
				AesCoder aesCoder = new AesCoder(encoderMode);
				coder = aesCoder;
			}
			if (coder != null) {
				coder.SetProperties(f.properties);
			}
			return coder;
		}
	}
}
