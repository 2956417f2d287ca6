/*
 * Base class for commands bound to one HanaConnection2: each subclass builds its request on that
 * connection and returns the reply as a DataReader from Execute.
 */
using EvdeFen.NetWireSql240.DataMember;
using EvdeFen.ODBCm.Common.Exceptions;
using EvdeFen.ODBCm.Common;
using EvdeFen.NetWireSql240.Parser;
using EvdeFen.NetUtilities;
using EvdeFen.NetUtilities.RegExp;
using EvdeFen.ODBCDrivers.Common;
using EvdeFen.ODBCDrivers.Common.Registry;
using EvdeFen.ODBCDrivers.Common.Settings;
using EvdeFen.ODBCDrivers.Common.Types;
using EvdeFen.ODBCm.Database.SAP;
using System.Diagnostics.CodeAnalysis;

namespace SapHanaConnector
{
	internal abstract class CommandBase
	{
		/// <summary>
		/// Subclasses use it to rent packet buffers, reach the dispatcher and read options.
		/// </summary>
		protected internal readonly HanaConnection2 connection;
		
		internal abstract DataReader Execute();
		
		protected internal CommandBase(HanaConnection2 owner)
		{
			connection = owner;
		}
	}
}
