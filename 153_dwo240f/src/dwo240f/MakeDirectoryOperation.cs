/*
 * Creates a directory through the Mkdirs operation. Exec builds the URL with Permission and
 * user.name and copies the input into a new item carrying that url and requesttype put. It hands
 * the item to callContext.Call with a HadoopRestRequest that notifies its handler. FireItem reads
 * the boolean attribute of the returned item, sets Success from it and pushes the output item.
 */
using System;
using System.Collections;
using MelmeTro;
using dwo240f;

namespace dwo240f
{

internal class MakeDirectoryOperation : MelmeTro.RSBOperation, RSBCallback
{
	/* Instance Fields */
	private HadoopRestParams parameters = new HadoopRestParams();
	
	/* Instance Fields */
	private MelmeTro.RSBContext callContext;
	
	/* Construction */
	
	public MakeDirectoryOperation() : base ()
	{
	}

	/* Instance Methods */
	
	public virtual void Exec(MelmeTro.RSBContext context)
	{
		parameters.Load(context, HadoopRestOperations.OperationType.Mkdirs);
	
		/* Values */
		String[] names;
		String[] values;
		// callContext is kept in a field because FireItem, which has no context parameter, writes
		// its output through it.
		callContext = context;
		
		{
		names = (new String[] {"Permission", "user.name"});
		}
		
		{
		values = (new String[] {parameters.GetPermission(), parameters.GetUser()});
		}
		
		parameters.AddParams(names, values);
		
		/* Values */
		MelmeTro.RSBItem item = context.CreateItem();
		
		LA.bP(context.GetInputItem(), item, true);
		
		/* Values */
		HadoopRestRequest request = new HadoopRestRequest(context, true);
		
		item.SetAttr("url", parameters.GetUrl());
		item.SetAttr("requesttype", "put");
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
