/*
 * Truncates a file through the Truncate operation. Exec builds the URL with NewLength and
 * user.name and sends a post item through callContext.Call with a notifying HadoopRestRequest.
 * FireItem later turns the returned boolean attribute into the Success output and pushes it.
 */
using System;
using System.Collections;
using MelmeTro;

namespace dwo240f
{

internal class TruncateFileOperation : MelmeTro.RSBOperation, RSBCallback
{
	/* Instance Fields */
	private HadoopRestParams parameters = new HadoopRestParams();
	
	/* Instance Fields */
	private MelmeTro.RSBContext callContext;
	
	/* Construction */
	
	public TruncateFileOperation() : base ()
	{
	}

	/* Instance Methods */
	
	public virtual void Exec(MelmeTro.RSBContext context)
	{
		parameters.Load(context, HadoopRestOperations.OperationType.Truncate);
	
		/* Values */
		String[] names;
		String[] values;
		
		{
		names = (new String[] {"NewLength", "user.name"});
		}
		
		{
		values = (new String[] {parameters.GetNewLength(), parameters.GetUser()});
		}
		
		parameters.AddParams(names, values);
		// callContext is set before Call because FireItem writes to it when the result arrives.
		callContext = context;
		
		/* Values */
		MelmeTro.RSBItem item = context.CreateItem();
		
		LA.bP(context.GetInputItem(), item, true);
		
		/* Values */
		HadoopRestRequest request = new HadoopRestRequest(context, true);
		
		item.SetAttr("url", parameters.GetUrl());
		item.SetAttr("requesttype", "post");
		callContext.Call(request, item, this);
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
