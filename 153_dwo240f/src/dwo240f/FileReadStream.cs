/*
 * Wraps a System.IO stream as a read-only VsI. The constructors open a file for reading or take a
 * given stream, and Initialize stores it with a read limit. Reads delegate to Stream.Read and
 * advance a private position counter. Tu, TB and TN set the stream position from that counter,
 * while Ls seeks by origin and copies the stream's position back into it. The write methods do
 * nothing, and IJ reports the bytes left as the stream length minus the counter.
 */
using System;
using System.IO;
using dwo240f;

namespace dwo240f
{

internal class FileReadStream : VsI, IA
{
	/* Instance Fields */
	protected internal Stream stream;
	protected internal int maxRead;
	
	/* Instance Fields */
	protected internal long position = (long)0;
	
	/* Instance Constructors */
	
	public FileReadStream(String fileName) : base ()
	{
		
		FileAccess acc = FileAccess.Read;
		// FileShare.ReadWrite lets other handles go on reading and writing the file while this one
		// is open.
		FileShare fs = FileShare.ReadWrite;
		FileMode fm = FileMode.Open;
		Stream st = File.Open(fileName, fm, acc, fs);
		
		// Int32.MaxValue is the read limit when none is given.
		this.Initialize(st, Int32.MaxValue);
	}
	

	public FileReadStream(String fileName, int maxRead) : base ()
	{
		
		FileAccess acc = FileAccess.Read;
		FileShare fs = FileShare.ReadWrite;
		FileMode fm = FileMode.Open;
		Stream st = File.Open(fileName, fm, acc, fs);
		
		this.Initialize(st, maxRead);
	}
	

	public FileReadStream(Stream st) : base ()
	{
		
		this.Initialize(st, Int32.MaxValue);
	}
	

	/* Instance Methods */
	
	private void Initialize(Stream s, int maxRead)
	{
		this.stream = s;

		this.maxRead = maxRead;
		
		this.CheckSeekable();
	}

	private void CheckSeekable()
	{
		bool notSeekable = !this.fY();
		
		if( !notSeekable )
		{
		}
	}

	public virtual bool fY()
	{
		
		bool ret = this.stream.CanSeek;

		return ret;
	}

	public virtual bool fX()
	{
		
		bool ret = true;

		return ret;
	}

	public virtual bool fh()
	{
		
		bool ret = false;

		return ret;
	}

	public virtual bool fZ()
	{
		
		bool ret = true;

		return ret;
	}

	public virtual bool Is()
	{
		bool ret = true;

		return ret;
	}

	public virtual void Ls(long bytes, Vsh whence)
	{
		// Ls only works on a stream whose CanSeek is true; otherwise it throws IOException.
		if( this.fY() )
		{
			Vsh whenceLocal = whence;
			
			switch(whenceLocal)
			{
			case Vsh.djk:
				this.stream.Seek(bytes, SeekOrigin.Current);
				break;
			case Vsh.MD:
				this.stream.Seek(bytes, SeekOrigin.Begin);
				break;
			case Vsh.Cv:
				this.stream.Seek(bytes, SeekOrigin.End);
				break;
			}
			// The counter is resynchronised from the stream because a Current or End origin cannot
			// be worked out from the counter alone.
			this.position = this.stream.Position;
		}
		else
			throw new System.IO.IOException("Seek/reset is not supported.");
	}

	public virtual int TL(byte[] b)
	{
		/* Values */
		int numread;
		
		{
		numread = this.stream.Read(b, 0, b.Length);
		}
		
		// The counter grows by the bytes actually returned, so a short read advances it by less
		// than b.Length.
		this.position += numread == -1 ? 0 : numread;
		
		/* Values */
		int ret = numread;
		
		return ret;
	}

	public virtual int WW(byte[] b, int off, int len)
	{
		/* Values */
		int numread;
		
		{
		numread = this.stream.Read(b, off, len);
		}
		
		this.position += numread == -1 ? 0 : numread;

		/* Values */
		int ret = numread;
		
		return ret;
	}

	public virtual void TM(byte[] b)
	{
		
	}

	public virtual void WO(byte[] b, int off, int len)
	{
		
	}

	public virtual void Tu(long bytes)
	{
		this.position += bytes;
		
		// Position is rebuilt from the counter: with the counter at 100, Tu(20) moves the stream
		// to 120.
		this.stream.Position = this.position;
	}

	public virtual void TB(long bytes)
	{
		this.position -= bytes;
		
		this.stream.Position = this.position;
	}

	public virtual void TN(int pos)
	{
		// An equal pos counts as backwards and moves by zero. With the counter at 50, TN(20) calls
		// TB(30) and TN(80) calls Tu(30).
		bool backwards = pos <=  this.position;
		
		if( !backwards )
		{
			this.Tu(pos - this.position);
		}
		else
		{
			this.TB(this.position - pos);
		}
	}

	public virtual void Ig()
	{
		// Rewinds to the start through TN(0).
		this.TN(0);
	}

	public virtual void Ag()
	{
		this.stream.Close();
	}

	public virtual void ID()
	{
		
	}

	public virtual long IJ()
	{
		/* Values */
		long ret = this.stream.Length -  this.position;

		return ret;
	}
}
}
