/*
 * Registers the Azure query handler factory, sets FlexibleSchema=true in the shared settings, and
 * maps four operation keys to their operation types, all inside the static constructor. The
 * remaining static fields are plain shared values that this type does not set beyond their
 * initializers.
 */
using System;
using App.DateFormatting;

namespace App.DateFormatting

{
	internal class OperationRegistry
	{
		/// <summary>
		/// Static field initializers run before this body, so OperationTypes and SettingsBag
		/// already exist here. The body runs once, before the first access to any static member.
		/// </summary>
		static OperationRegistry()
		{
			PluginRegistry.D(new AzureQueryHandlerFactory());

			SettingsBag.h("FlexibleSchema=true");

			OperationTypes.x("MELMETRO.AZUREADOOPS.EXECUTEOPERATION", typeof(AzureTableExecutor));
			OperationTypes.x("MELMETRO.AZUREADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
			OperationTypes.x("MELMETRO.AZUREADOOPS.LISTTABLECOLUMNS", typeof(ListTableColumnsOperation));
			OperationTypes.x("MELMETRO.AZUREADOOPS.LISTTABLES", typeof(ListTablesOperation));
		}

		public static bool IsRegistered = false;
		public static bool IsVerbose = false;

		public static string[] ExtraArguments = new string[] {
		};
		public static string[] ArgumentList = null;
		public static OrderedMap<String, System.Type> OperationTypes = new OrderedMap<String, System.Type>();
		public static OrderedMap<String, System.Type> OperationTypeCache = null;
		public static SchemaRegistry SettingsBag = new SchemaRegistry();
	}
}
