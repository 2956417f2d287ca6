/*
 * Changes the permission of a path with a synchronous PUT. Exec adds Permission and user.name to
 * the SetPermission URL, sends it, clears the output item and reports Success as True.
 */
using System;
using dwo240f;

namespace dwo240f
{

internal class SetPermissionOperation : MelmeTro.RSBOperation
{
	/* Instance Fields */
	private HadoopRestParams parameters = new HadoopRestParams();
	
	/* Construction */
	
	public SetPermissionOperation() : base ()
	{
	}

	/* Instance Methods */
	
	public virtual void Exec(MelmeTro.RSBContext context)
	{
		parameters.Load(context, HadoopRestOperations.OperationType.SetPermission);
	
		/* Values */
		String[] names;
		String[] values;
		
		{
		names = (new String[] {"Permission", "user.name"});
		}
		
		{
		values = (new String[] {parameters.GetPermission(), parameters.GetUser()});
		}
		
		parameters.AddParams(names, values);
		
		HadoopRestRequest request = new HadoopRestRequest(context);
		
		request.d("", parameters.GetUrl());
		request.y("put");
		/* Values */
		MelmeTro.RSBItem output = context.GetOutputItem();
		
		// Success is set to True once y("put") returns without throwing; no response content is
		// read.
		output.ClearAttrs("*");
		context.SetOutput("Success", "True");
		
		context.PushItem();
	}

	public virtual String Info()
	{
		
		String ret = IK.V("ANDOE");

		return ret;
	}
}
}
