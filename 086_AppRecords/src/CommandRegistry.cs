/*
 * Sets up the command registry once, in the static constructor. It registers the Sugar provider
 * factory, sets the replication time-check column to Date_Modified and maps four upper-case
 * command names to their command classes. The flags, the name arrays and the override table keep
 * their default values here.
 */
using System;
using System.Data.SqlTypes;
using System.Data.Common;

using System.Runtime.CompilerServices;
using System.Security.Principal;


namespace App.Records {
internal class CommandRegistry {
	public static bool initialized = false;
	public static bool isConfigured = false;
	public static string[] ExcludedNames=new string[0];
	public static string[] ReservedNames=new string[0];

	public static LookupTable<string,Type> CommandTypes=new LookupTable<string,Type>();
	public static LookupTable<string,Type> OverrideCommandTypes=null;

  public static ReplicationConfig ReplicationSettings= new ReplicationConfig();

	
	static CommandRegistry(){
		ProviderRegistry.y(new SugarProviderFactory());

		ReplicationSettings.t("ReplicationTimeCheckColumn=Date_Modified");


		CommandTypes.f("MELMETRO.SUGARCRMADOOPS.TESTCONNECTION", typeof(TestConnectionCommand));
		CommandTypes.f("MELMETRO.SUGARCRMADOOPS.EXECUTEOPERATION", typeof(ExecuteOperationCommand));

		CommandTypes.f("MELMETRO.SUGARCRMADOOPS.LISTCOLUMNS", typeof(ListColumnsCommand));
		CommandTypes.f("MELMETRO.SUGARCRMADOOPS.LISTTABLES", typeof(ListTablesCommand));

	
	}
}

}  // END NAMESPACE
