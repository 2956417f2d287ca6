/*
 * Wraps a System.IO stream as a write-only VsI. A file is opened in Append mode by default or with
 * Create when append is false; a given stream can be used instead. TM and WO write straight to the
 * stream, ID flushes it and Ag closes it. Every read and IJ return -1, and seeks and position
 * moves do nothing.
 */
using System;
using System.IO;
using MelmeTro;
using dwo240f;

namespace dwo240f
{

internal class FileWriteStream : VsI, IA
{
	/* Instance Fields */
	private Stream stream;
	
	/* Instance Constructors */
	
	public FileWriteStream(String fileName) : this(fileName, true)
	{
		
	}
	

	public FileWriteStream(String fileName, bool append) : base ()
	{
		
		// With append true, FileMode.Append creates the file if it is absent and writes at its
		// end; with false, FileMode.Create truncates an existing file.
		bool create = !append;
		
		if( !create )
			stream = new FileStream(fileName, System.IO.FileMode.Append);
		else
			stream = new FileStream(fileName, System.IO.FileMode.Create);
	}
	

	public FileWriteStream(Stream st) : base ()
	{
		
		stream = st;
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
		this.WO(b, 0, b.Length);
	}

	public virtual void WO(byte[] b, int off, int len)
	{
		
		this.stream.Write(b, off, len);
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
		
	}
	

	public virtual void Ag()
	{
		
		this.stream.Close();
	}

	public virtual void ID()
	{
		
		this.stream.Flush();
	}

	public virtual long IJ()
	{
		/* Values */
		long ret = 0;
		
		ret--;
		
		return ret;
	}
}
}
