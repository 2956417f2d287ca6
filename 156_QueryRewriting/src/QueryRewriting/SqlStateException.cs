using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace QueryRewriting
{
	[Serializable]
	internal abstract partial class SqlStateException
		: LogException
	{
		/// <summary>
		/// Returns c, the class used in ToString when no SQLState is set.
		/// </summary>
		public int GetExceptionType()
		{
			return c;
		}

		public string GetSqlState()
		{
			return d;
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The serialization keys reuse the getter names; a matching deserializing constructor
			// must read the same keys.
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			info.AddValue("GetExceptionType", GetExceptionType());
			info.AddValue("GetSqlState", GetSqlState());
			base.GetObjectData(info, context);
		}

		public override string ToString()
		{
			string result;
			// When d is empty, the text shows the error class instead of the SQLState.
			if (StringUtil2.CZ(d))
			{
				result = string.Concat(new object[]
				{
					"Class ",
					c,
					" error: ",
					Message
				});
			}
			else
			{
				result = string.Concat(new object[]
				{
					"SQLState ",
					d,
					": ",
					Message
				});
			}
			return result;
		}
	}
}
