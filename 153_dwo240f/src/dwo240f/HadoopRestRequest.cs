/*
 * Extends JYL to prepare requests to the REST endpoint and to choose how responses are handled. TJ
 * configures the JYY held in O with the input item, the URL, the token input prefixed by "Bearer "
 * and the AuthScheme setting. fP selects either the nested StreamHandler, which forwards received
 * data to a VsI, or a JYP that reports back to this request when notifyCallback is set.
 */
using System;
using dwo240f;

namespace dwo240f
{

internal class HadoopRestRequest : JYL
{
	/* Instance Fields */
	private bool useStreamHandler;
	private VsI outputStream;
	private bool notifyCallback = false;

	/* Construction */
	
	public HadoopRestRequest() : base ()
	{
	}

	public HadoopRestRequest(MelmeTro.RSBContext context) : base (context)
	{
	}

	public HadoopRestRequest(MelmeTro.RSBContext context, bool notifyCallback) : base ()
	{
		((JYE)this).O = context;
		this.notifyCallback = notifyCallback;
		// notifyCallback is stored before fP runs so that the handler is built with the flag
		// already in place.
		I = this.fP();
	}

	/* Instance Methods */
	
	public override void TJ(String url)
	{
		if( this.O == null )
			this.O = new JYY();
		
		this.O.i(((JYE)this).O.GetInputItem(), IO.cQ(((JYE)this).O));
		this.O.jQ(url);
		this.O.WD(true);
		this.fk();
		
		if( !LA.Gh(((JYE)this).O.GetInput("token")) )
			this.O.Q("Bearer " + ((JYE)this).O.GetInput("token"));
		
		if( LA.NL(((JYE)this).O.GetInput("AuthScheme"), "Negotiate") || LA.NL(((JYE)this).O.GetInput("AuthScheme"), "Kerberos") )
			this.O.iC(true);
	}

	public override JYA fP()
	{
		/* Values */
		JYA ret;
		
		// useStreamHandler selects StreamHandler; otherwise a JYP is made and registered with this
		// request through TD when notifyCallback is true.
		if( useStreamHandler )
		{
			ret = new StreamHandler(((JYE)this).O, this.outputStream);
		}
		else
		{
			JYP handler = new JYP(((JYE)this).O, true);
			
			if( notifyCallback )
				handler.TD(this);
			
			ret = handler;
		}
		
		return ret;
	}

	public override void V(int code, long offset, int length, byte[] data)
	{
		if( useStreamHandler )
		{
			try
			{
				if( m.a() < w() )
					m.a(data);
				
				((StreamHandler)I).Write(data, 0, data.Length);
			}
			catch (Exception ex)
			{
				// An exception raised while writing is stored in a rather than thrown from this
				// callback.
				a = ex;
			}
		}
		else
			base.V(code, offset, length, data);
	}

	private sealed class StreamHandler : JYh
	{
		/* Instance Fields */
		private VsI target;
		
		/* Construction */
		
		public StreamHandler(MelmeTro.RSBContext context, VsI target) : base (context)
		{
			U(false);
			this.target = target;
		}

		/* Instance Methods */
		
		public void Write(byte[] buffer, int offset, int count)
		{
			target.WO(buffer, offset, count);
		}
	}
}
}
