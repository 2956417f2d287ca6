/*
 * The static constructor fills the registry once, before any static member is first used.
 * Operations gets fixed upper-case names, each paired with the class that runs it: TESTCONNECTION
 * with TestConnectionOperation, LISTTABLES with ListTablesOperation, LISTCOLUMNS with
 * ListColumnsOperation, SELECT with SelectOperation, and UPDATE with UpdateOperation. INSERT and
 * DELETE go to FBs and FBN. Settings receives two option strings, and ExtraOperations and NameList
 * start as null.
 */
using System;
using System.Windows.Forms;
using System.Security.Principal;
using System.ServiceProcess;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.XPath;

namespace beldatia {
internal class OperationRegistry
{
	public static bool FirstOption;
	public static bool SecondOption;
	public static string[] EmptyList;
	public static string[] NameList;
	public static Fge<string, Type> Operations;
	public static Fge<string, Type> ExtraOperations;
	public static BP Settings;

	static OperationRegistry()
	{
		OperationRegistry.FirstOption = false;
		OperationRegistry.SecondOption = false;
		OperationRegistry.EmptyList = new string[0];
		OperationRegistry.NameList = null;
		OperationRegistry.Operations = new Fge<string, Type>();
		OperationRegistry.ExtraOperations = null;
		OperationRegistry.Settings = new BP();
		// This runs during type initialization, so an exception here would make every later use of
		// OperationRegistry throw TypeInitializationException.
		NO.J(new FBR());
		OperationRegistry.Settings.Q("ReplicationTimeCheckColumn=WhenModified");
		OperationRegistry.Settings.Q("IsBulkModeSupport=true");
		OperationRegistry.Operations.y("MELMETRO.INTACCTADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
		OperationRegistry.Operations.y("MELMETRO.INTACCTADOOPS.LISTTABLES", typeof(ListTablesOperation));
		OperationRegistry.Operations.y("MELMETRO.INTACCTADOOPS.LISTCOLUMNS", typeof(ListColumnsOperation));
		OperationRegistry.Operations.y("MELMETRO.INTACCTADOOPS.SELECT", typeof(SelectOperation));
		OperationRegistry.Operations.y("MELMETRO.INTACCTADOOPS.INSERT", typeof(FBs));
		OperationRegistry.Operations.y("MELMETRO.INTACCTADOOPS.UPDATE", typeof(UpdateOperation));
		OperationRegistry.Operations.y("MELMETRO.INTACCTADOOPS.DELETE", typeof(FBN));
	}
}
}
