/*
 * GetInfoText returns null, and ExecuteNoop only passes the handle, a new empty ContextVariables
 * and a new object to TypeMapper.O.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using EvdeFen.ODBCm;
using System.Transactions;

namespace ConnectionProperties
{
	class NullOperation : CallDefinition
	{
		public string GetInfoText()
		{
			string info = null;
			return info;
		}

		public void ExecuteNoop(ContextHandle handle)
		{
			TypeMapper.O(handle, new ContextVariables<string, ItemCollectionBase>(), new Object());
		}
	}
}
