/*
 * Lists the file system operations and maps a subset of them to the upper-case op names that
 * HadoopRestParams.AddParams puts into the request query.
 */
using System;

namespace dwo240f
{

internal class HadoopRestOperations
{
	/// <summary>
	/// GetOperationName matches members by name in its switch, so reordering these members does not
	/// change the names it returns.
	/// </summary>
	public enum OperationType
	{
		Open,
		GetFileStatus,
		ListStatus,
		ListStatusBatch,
		GetContentSummary,
		GetFileChecksum,
		GetHomeDirectory,
		GetDelegationToken,
		GetTrashRoot,
		GetXAttrs,
		ListXAttrs,
		CheckAccess,
		GetAllStoragePolicy,
		GetStoragePolicy,
		GetSnapshotDiff,
		GetSnapshottableDirectoryList,
		Create,
		Mkdirs,
		CreateSymlink,
		Rename,
		SetReplication,
		SetOwner,
		SetPermission,
		SetTimes,
		RenewDelegationToken,
		CancelDelegationToken,
		CreateSnapshot,
		RenameSnapshot,
		SetXAttr,
		RemoveXAttr,
		SetStoragePolicy,
		Append,
		Concat,
		Truncate,
		UnsetStoragePolicy,
		Delete,
		DeleteSnapshot
	}
	
	/* Construction */
	
	public HadoopRestOperations()
	{
	}
	
	/* Static Methods */
	public static String GetOperationName(OperationType operation)
	{
		/* Values */
		String ret;
		
		// For example, Mkdirs yields "MKDIRS", the name MakeDirectoryOperation sends, and Open
		// yields "OPEN".
		OperationType op = operation;
		
		// Members without a case fall to the default and yield an empty string. These include
		// ListStatusBatch, GetXAttrs, SetTimes, SetReplication and the delegation-token
		// operations.
		switch(op)
		{
		case OperationType.Open:
			ret = "OPEN";
			
			break;
		case OperationType.GetFileStatus:
			ret = "GETFILESTATUS";
			
			break;
		case OperationType.ListStatus:
			ret = "LISTSTATUS";
			
			break;
		case OperationType.GetHomeDirectory:
			ret = "GETHOMEDIRECTORY";
			
			break;
		case OperationType.GetTrashRoot:
			ret = "GETTRASHROOT";
			
			break;
		case OperationType.GetFileChecksum:
			ret = "GETFILECHECKSUM";
			
			break;
		case OperationType.GetContentSummary:
			ret = "GETCONTENTSUMMARY";
			
			break;
		case OperationType.Concat:
			ret = "CONCAT";
			
			break;
		case OperationType.Truncate:
			ret = "TRUNCATE";
			
			break;
		case OperationType.Append:
			ret = "APPEND";
			
			break;
		case OperationType.Create:
			ret = "CREATE";
			
			break;
		case OperationType.SetPermission:
			ret = "SETPERMISSION";
			
			break;
		case OperationType.SetOwner:
			ret = "SETOWNER";
			
			break;
		case OperationType.Rename:
			ret = "RENAME";
			
			break;
		case OperationType.Mkdirs:
			ret = "MKDIRS";
			
			break;
		case OperationType.CreateSymlink:
			ret = "CREATESYMLINK";
			
			break;
		case OperationType.CreateSnapshot:
			ret = "CREATESNAPSHOT";
			
			break;
		case OperationType.RenameSnapshot:
			ret = "RENAMESNAPSHOT";
			
			break;
		case OperationType.DeleteSnapshot:
			ret = "DELETESNAPSHOT";
			
			break;
		case OperationType.Delete:
			ret = "DELETE";
			
			break;
		default:
			ret = "";
			
			break;
		}
		
		return ret;
	}
}
}
