/*
 * Base for compression, filter and encryption coders: each coder holds its CoderInfo plus lists of
 * input and output stream slots, and subclasses implement Code to move data between them.
 * CreateCoder turns a CoderInfo into the matching encoder or decoder and hands it the stored
 * properties. ValidateOutputSizes then checks that every output received its declared length.
 */
namespace ConnectionProperties
{
internal abstract class Coder {
	protected internal string password;
	protected internal CodeInfoList inStreams = new CodeInfoList();
	protected internal StreamInfoList outStreams = new StreamInfoList();

	private CoderInfo info = null;

	protected internal Coder(CoderInfo coderInfo) {
		this.ApplyInfo(coderInfo);
	}

	protected internal Coder(long id) {
		CoderInfo coderInfo = CoderInfo.FromId(id);
		if (coderInfo == null) {
			throw new EdiException("Not supported coder id:" + id);
		}
		this.ApplyInfo(coderInfo);
	}

	public abstract void Code();

	/// <summary>
	/// Remembers the info for GetInfo, then passes SecondaryBits to outStreams and PrimaryBits to
	/// inStreams.
	/// </summary>
	public void ApplyInfo(CoderInfo coderInfo) {
		info = coderInfo;
		outStreams.D(coderInfo.SecondaryBits);
		inStreams.D(coderInfo.PrimaryBits);
	}

	public CoderInfo GetInfo() {
		CoderInfo result = info;

		return result;
	}

	public virtual void SetInStream(int index, global::CoderInfo stream) {
		inStreams.k(index, stream);
	}

	public virtual void SetOutStream(int index, IOutStreamInfo stream) {
		outStreams.k(index, stream);
	}

	public IOutStreamInfo GetOutStreamInfo(int index) {
		IOutStreamInfo result = outStreams.GetStreamInfo(index);

		return result;
	}

	public global::CoderInfo GetInStreamInfo(int index) {
		global::CoderInfo result = inStreams.GetCodeInfo(index);

		return result;
	}

	/// <summary>
	/// A declared size of 0 counts as unknown and is skipped; otherwise, fewer written bytes than
	/// declared is an error. For example, size 1000 with 900 written throws "Code error". A
	/// BufferStream with no size set reports its written count as its size, so it always passes.
	/// </summary>
	public void ValidateOutputSizes() {
		for (int i = 0; i < outStreams.Q(); i++) {
			IOutStreamInfo stream = outStreams.GetStreamInfo(i);
			long size = stream.GetSize();
			if (size > 0L && stream.GetWritePosition() < size) {
				throw new EdiException("Code error");
			}
		}
		return;
	}

	public virtual byte[] GetProperties() {
		byte[] result = new byte[0];

		return result;
	}

	public virtual void SetProperties(byte[] properties) {
	}

	public virtual bool IsEncryptionCoder() {
		bool result = false;

		return result;
	}

	public virtual void SetPassword(string value) {
		password = value;
	}

	public int GetStreamCount() {
		int count;
		if (outStreams != null) {
			count = outStreams.Q();
		}
		else {
			count = 1;
		}

		return count;
	}

	/// <summary>
	/// Chooses the class by MethodId, using the ids that CoderNames calls Lzma, Lzma2, BCJ, Delta,
	/// BZip2, Copy, Deflate and AES256; the encoder flag picks the encoding side. Ids not listed
	/// return null, and every coder that is built then receives coderInfo.Properties.
	/// </summary>
	public static Coder CreateCoder(CoderInfo coderInfo, bool encoder) {
		Coder coder = null;

		if (196865L == coderInfo.MethodId) {
			if (encoder) {
				coder = new LzmaEncoder();
			}
			else {
				coder = new LzmaDecoder();
			}
		}
		else if (33L == coderInfo.MethodId) {
			if (encoder) {
				coder = new Lzma2Encoder();
			}
			else {
				coder = new Lzma2Decoder();
			}
		}
		else if (197633L == coderInfo.MethodId) {
			;
		}
		else if (50528515L == coderInfo.MethodId) {
			FilterCoder filter = new FilterCoder(encoder, coderInfo);
			coder = filter;
		}
		else if (3L == coderInfo.MethodId) {
			FilterCoder delta = new FilterCoder(encoder, coderInfo);
			coder = delta;
		}
		else if (262658L == coderInfo.MethodId) {
			BZip2Coder bzip2 = new BZip2Coder(encoder);
			coder = bzip2;
		}
		else if (0L == coderInfo.MethodId) {
			CopyCoder copy = new CopyCoder();
			coder = copy;
		}
		else if (262408L == coderInfo.MethodId) {
			DeflateCoder deflate = new DeflateCoder(encoder);
			coder = deflate;
		}
		else if (116459265L == coderInfo.MethodId) {
			AesCoder aes = new AesCoder(encoder);
			coder = aes;
		}
		else {
			return null;
		}

		if (coder != null) {
			coder.SetProperties(coderInfo.Properties);
		}

		return coder;
	}
}
}
