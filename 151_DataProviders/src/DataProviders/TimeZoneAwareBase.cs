/*
 * Extends CommandBase with a TableInfo supplied at construction, kept in the TimeZone field and
 * returned by GetTimeZone.
 */
namespace DataProviders {
using System;

internal class TimeZoneAwareBase : CommandBase
{
	internal DatabricksDataContext.TableInfo TimeZone;
	
	public TimeZoneAwareBase(ConnectionProperties connection, CommandExecution execution, DatabricksDataContext.TableInfo table) : base(connection, execution)
	{
		this.TimeZone = table;
	}
	
	
	public DatabricksDataContext.TableInfo GetTimeZone()
	{
		DatabricksDataContext.TableInfo table = this.TimeZone;
		return table;
	}
}
}
