using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace System.Data.CData.OracleSalesCloud
{
	#if !WINCE

	[System.Serializable]
	#endif

	internal class OracleSalesCloudException : DbException
	{
		internal int ErrorCode;

		public OracleSalesCloudException(int a, string b, Exception c) : base("[" + a.ToString() + "] " + b, c)
		{
			ErrorCode = a;
		}

		#if !WINCE

		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo a, StreamingContext b)
		{
			a.AddValue("code", ErrorCode);
			base.GetObjectData(a, b);
		}
		#endif

	}
}
