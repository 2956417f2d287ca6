/*
 * Changes the owner and group of a path with a synchronous PUT. Exec adds Owner, Group and
 * user.name to the SetOwner URL, sends it, clears the output item and reports Success as True.
 */
using System;
using dwo240f;

namespace dwo240f
{

internal class SetOwnerOperation : MelmeTro.RSBOperation
{
	/* Instance Fields */
	private HadoopRestParams parameters = new HadoopRestParams();
	
	/* Construction */
	
	public SetOwnerOperation() : base ()
	{
	}

	/* Instance Methods */
	
	public virtual void Exec(MelmeTro.RSBContext context)
	{
		parameters.Load(context, HadoopRestOperations.OperationType.SetOwner);
	
		/* Values */
		String[] names;
		String[] values;
		
		{
		names = (new String[] {"Owner", "Group", "user.name"});
		}
		
		{
		values = (new String[] {parameters.GetOwner(), parameters.GetGroup(), parameters.GetUser()});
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
