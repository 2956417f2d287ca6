/*
 * Runs one operation, chosen at construction, as a GET. Exec loads the inputs for that operation,
 * adds user.name as the only extra query value, builds the URL and sends the request without
 * setting any output.
 */
using System;
using dwo240f;

namespace dwo240f
{

internal class WebFSProcedure : MelmeTro.RSBOperation
{
	/* Instance Fields */
	private HadoopRestOperations.OperationType operation;
	private HadoopRestParams parameters = new HadoopRestParams();
	private bool omitPath;
	
	/* Construction */
	
	public WebFSProcedure(HadoopRestOperations.OperationType operation) : base ()
	{
		this.operation = operation;
	}

	/* Instance Methods */
	
	public virtual void Exec(MelmeTro.RSBContext context)
	{
		// operation is fixed by the constructor, so a given instance always sends the same op
		// value.
		parameters.Load(context, operation);
	
		/* Values */
		String[] names;
		String[] values;
		
		{
		names = (new String[] {"user.name"});
		}
		
		{
		values = (new String[] {parameters.GetUser()});
		}
		
		parameters.AddParams(names, values);
		
		/* Values */
		bool keepPath = !omitPath;
		
		if( !keepPath )
			parameters.SetPath(null);
		
		HadoopRestRequest request = new HadoopRestRequest(context);
		
		request.d("", parameters.GetUrl());
		request.y("get");
	}

	public virtual String Info()
	{
		
		String ret = IK.V("ANDOE");

		return ret;
	}
}
}
