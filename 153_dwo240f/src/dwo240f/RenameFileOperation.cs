/*
 * Renames a path through the Rename operation. Exec sends a put item, carrying the URL with
 * Destination and user.name, through callContext.Call. FireItem turns the returned boolean
 * attribute into Success. An RSBException from the call is rethrown with its code and details kept
 * and its message prefixed by "RenameFile operation failed: ".
 */
using System;
using System.Collections;
using MelmeTro;
using dwo240f;

namespace dwo240f
{

internal class RenameFileOperation : MelmeTro.RSBOperation, RSBCallback
{
	/* Instance Fields */
	private HadoopRestParams parameters = new HadoopRestParams();
	
	/* Instance Fields */
	private MelmeTro.RSBContext callContext;
	
	/* Construction */
	
	public RenameFileOperation() : base ()
	{
	}

	/* Instance Methods */
	
	public virtual void Exec(MelmeTro.RSBContext context)
	{
		parameters.Load(context, HadoopRestOperations.OperationType.Rename);
	
		/* Values */
		String[] names;
		String[] values;
		// callContext has to be set before Call so that FireItem can write the output.
		callContext = context;
		
		{
		names = (new String[] {"Destination", "user.name"});
		}
		
		{
		values = (new String[] {parameters.GetDestination(), parameters.GetUser()});
		}
		
		parameters.AddParams(names, values);
		
		/* Values */
		MelmeTro.RSBItem item = context.CreateItem();
		
		LA.bP(context.GetInputItem(), item, true);
		
		/* Values */
		HadoopRestRequest request = new HadoopRestRequest(context, true);
		
		item.SetAttr("url", parameters.GetUrl());
		item.SetAttr("requesttype", "put");
		
		try
		{
			callContext.Call(request, item, this);
		}
		catch (MelmeTro.RSBException ex)
		{
			throw new MelmeTro.RSBException(ex.GetCode(), "RenameFile operation failed: " + LA.hx(ex), ex.GetDetails());
		}
	}

	public virtual String Info()
	{
		
		String ret = IK.V("ANDOE");

		return ret;
	}

	public virtual void FireItem(MelmeTro.RSBItem item)
	{
		/* Values */
		bool success = LA.LS(item.GetAttr("boolean"), false);
		
		callContext.GetOutputItem().SetKeyIndex((Hashtable)new JAC());
		callContext.SetOutput("Success", (success).ToString());
		callContext.PushItem();
	}
}
}
