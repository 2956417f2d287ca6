/*
 * Exposes the REST file system as a VgD storage backed by a VVO table. The constructor registers
 * the RemoteException message and exception JSON paths as error properties and reads baseUrl from
 * the table. Tr fetches one path by building an Open URL and running a GET whose reader reports to
 * the listener. Tk lists a path through VDT. The move, copy and upload members throw EM.
 */
using System;
using MelmeTro;
using dwo240f;

namespace dwo240f
{
internal sealed class HadoopRestStorage : VgD, IA
{
	/* Instance Fields */
	private readonly VVV listener;
	private readonly VVO table;
	private readonly String baseUrl;
	
	/* Instance Constructors */
	internal HadoopRestStorage(VVO table, VVV listener) : base ()
	{
		
		this.table = table;
		
		MelmeTro.RSBItem errorProperties = this.table.QY();
		String[] errorPath = (new String[] {"/json/RemoteException/message"});
		String[] errorName = (new String[] {"/json/RemoteException/exception"});

		LA.oa(errorProperties, errorPath, errorName);

		this.baseUrl = table.U("baseUrl");
		
		this.listener = listener;
	}
	

	/* Static Methods */
	public static VVg[] GetCapabilities()
	{
		
		VVg[] ret = (new VVg[] {VVg.KE, VVg.LE});

		return ret;
	}

	public void Tr(VVD path)
	{
		/* Values */
		HadoopRestParams req = new HadoopRestParams();
		
		req.Load(this.table.Qg(), HadoopRestOperations.OperationType.Open);
		req.SetBaseUrl(this.baseUrl);
		req.SetPath(path.Iu());
		// Empty arrays make AddParams add only the op pair, here with the name OPEN.
		req.AddParams(new String[0], new String[0]);
		
		/* Values */
		VJ request = new VJ(this.table.QY(), IO.cQ(this.table.Qg()));
		
		request.jQ(req.GetUrl());
		request.Wv(null);
		request.jP(10000000);
		
		Ju reader = new Ju(request);
		
		reader.S((Jg)this.listener);
		
		try
		{
			reader.U("GET");
		}
		
		finally
		{
			// reader.v runs in finally, so it is reached after a failed GET as well.
			reader.v();
		}
	}

	public VJq Tk(VVD path)
	{
		VDT lister = new VDT();
		
		VJq ret = lister.n(this.table, path.Iu(), this.baseUrl);

		return ret;
	}

	public void IV()
	{
		if( listener != null )
			listener.H();
	}
	

	public bool TP(VVD path)
	{
		throw new EM("The 'MOVE' operation is not supported for this storage.");
	}
	

	public void Lg(VVD src, VVD dest)
	{
		throw new EM("The 'COPY' operation is not supported for this storage.");
	}
	

	public void LD(VVD src, VVD dest)
	{
		throw new EM("The 'MOVE' operation is not supported for this storage.");
	}
	

	public void LJ(VVD dest, JDW file)
	{
		throw new EM("The 'UPLOAD' operation is not supported for this storage.");
	}

	public void Ag()
	{
		if( listener != null )
			listener.c();
	}
}
}
