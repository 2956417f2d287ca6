/*
 * Chooses VsI implementations for reading and writing. Create routes to CreateReader with mode
 * Vgs.W or to CreateWriter with Vgs.rW. CreateReader wraps only a Stream given in W mode, as a
 * FileReadStream. CreateWriter wraps a Stream given in rW mode as a FileWriteStream, or returns a
 * MemoryWriteStream in bc mode, and returns null for any other input. The Open overloads return a
 * reader when append is false and an appending writer when it is true.
 */
using System;
using System.IO;
using MelmeTro;
using dwo240f;

namespace dwo240f
{

internal class StreamFactory
{
	public StreamFactory()
	{
	}

	/// <summary>
	/// maxRead matters only on the reader path; with forWrite true it is ignored.
	/// </summary>
	public static VsI Create(Object source, bool forWrite, int maxRead)
	{
		VsI ret;
		
		/* Values */
		bool forRead = !forWrite;
		
		if( !forRead )
			ret = StreamFactory.CreateWriter(source, Vgs.rW);
		else
			ret = StreamFactory.CreateReader(source, Vgs.W, maxRead);
		
		return ret;
	}
	
	/// <summary>
	/// A Stream with mode W gives a FileReadStream; a null source, a file name string or any other
	/// mode gives null.
	/// </summary>
	public static VsI CreateReader(Object source, Vgs mode, int maxRead)
	{
		/* Values */
		VsI r;
		
		bool vT = source == null;
		
		if( vT )
			r = null;
		else
		{
			vT = source is Stream;
			
			if( vT )
			{
				vT = mode == Vgs.W;
				
				if( vT )
					r = new FileReadStream((Stream)source);
				else
					r = null;
			}
			else
				r = null;
		}
		
		return r;
	}
	
	public static VsI CreateWriter(Object target, Vgs mode)
	{
		/* Values */
		VsI r;
		
		// A Stream in mode rW takes precedence; failing that, mode bc gives a memory writer
		// whatever target is, even null.
		bool vT = target != null && target is Stream && mode == Vgs.rW;
		
		if( vT )
		{
			r = new FileWriteStream((Stream)target);
		}
		else
		{
			vT = mode == Vgs.bc;
			
			if( vT )
				r = new MemoryWriteStream();
			else
				r = null;
		}
		
		return r;
	}

	public static VsI Open(String fileName, bool append)
	{
		/* Values */
		VsI r;
		
		// append false opens the named file for reading; append true uses
		// FileWriteStream(fileName), which opens in Append mode.
		if( !append )
		{
			VsI toFile = new FileReadStream(fileName);
			r = toFile;
		}
		else
			r = new FileWriteStream(fileName);
		
		return r;
	}

	public static VsI Open(String fileName, bool append, int maxRead)
	{
		/* Values */
		VsI r;
		
		if( !append )
		{
			VsI toFile = new FileReadStream(fileName, maxRead);
			r = toFile;
		}
		else
			r = new FileWriteStream(fileName);
		
		return r;
	}
}

/// <summary>
/// Collects every write in an EO buffer; reads and IJ return -1, and seeks and moves do nothing.
/// </summary>
internal class MemoryWriteStream : VsI, IA
{
	/* Instance Fields */
	private EO buffer = new EO();
	
	/* Instance Constructors */
	
	public MemoryWriteStream() : base ()
	{
		
	}
	

	/* Instance Methods */
	
	public virtual bool fY()
	{
		
		bool ret = false;

		return ret;
	}

	public virtual bool fX()
	{
		
		bool ret = false;

		return ret;
	}

	public virtual bool fh()
	{
		
		bool ret = true;

		return ret;
	}

	public virtual bool fZ()
	{
		
		bool ret = false;

		return ret;
	}

	public virtual bool Is()
	{
		bool ret = false;

		return ret;
	}

	public virtual void Ls(long bytes, Vsh whence)
	{
		
	}
	

	public virtual int TL(byte[] b)
	{
		/* Values */
		int ret = 0;
		
		ret--;
		
		return ret;
	}

	public virtual int WW(byte[] b, int off, int len)
	{
		/* Values */
		int ret = 0;
		
		ret--;
		
		return ret;
	}

	public virtual void TM(byte[] b)
	{
		// An RSBException from the buffer is caught and dropped, so a failed write still returns
		// normally.
		try
		{
			this.buffer.a(b);
		}
		catch (MelmeTro.RSBException)
		{}
	}

	public virtual void WO(byte[] b, int off, int len)
	{
		try
		{
			this.buffer.a(b, off, len);
		}
		catch (MelmeTro.RSBException)
		{}
		
	}

	public virtual void Tu(long bytes)
	{
		
	}
	

	public virtual void TB(long bytes)
	{
		
	}
	

	public virtual void TN(int pos)
	{
		
	}
	

	public virtual void Ig()
	{
		
		this.buffer.Q();
	}

	public virtual void Ag()
	{
		
	}

	public virtual void ID()
	{
		
	}

	public virtual long IJ()
	{
		/* Values */
		long ret = 0;
		
		ret--;
		
		return ret;
	}

	public override String ToString()
	{
		
		String ret = this.buffer.R();

		return ret;
	}
}
}
