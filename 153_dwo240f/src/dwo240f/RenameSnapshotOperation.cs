/*
 * Renames a snapshot with a synchronous PUT. Exec adds SnapshotName, OldSnapshotName and user.name
 * to the RenameSnapshot URL and sends it with y("put"). It then clears the output item and reports
 * Success as True.
 */
using System;
using dwo240f;

namespace dwo240f
{

internal class RenameSnapshotOperation : MelmeTro.RSBOperation
{
	/* Instance Fields */
	private HadoopRestParams parameters = new HadoopRestParams();
	
	/* Construction */
	
	public RenameSnapshotOperation() : base ()
	{
	}

	/* Instance Methods */
	
	public virtual void Exec(MelmeTro.RSBContext context)
	{
		parameters.Load(context, HadoopRestOperations.OperationType.RenameSnapshot);
	
		/* Values */
		String[] names;
		String[] values;
		
		{
		names = (new String[] {"SnapshotName", "OldSnapshotName", "user.name"});
		}
		
		{
		values = (new String[] {parameters.GetSnapshotName(), parameters.GetOldSnapshotName(), parameters.GetUser()});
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
