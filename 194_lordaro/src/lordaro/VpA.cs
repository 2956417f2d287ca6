/*
 * Registers operations and settings in the static constructor: M maps each operation name to the
 * class that runs it, such as VfB for SHAREPOINTSITES and Vfp for TESTCONNECTION, and y holds the
 * defaults from qK plus VpN as capability provider. W is left null. g builds a connection through
 * VQl.g with a new Vfe, and uR always throws YW.
 */
namespace lordaro
{
	using System;
	using MelmeTroClr;
	
	using EvdeFenClr;

	internal class VpA
	{
		public static AKV<string, Type> M;

		public static AKV<string, Type> W;

		public static AAS y;

		static VpA()
		{
			M = new AKV<string, Type>();
			W = null;
			y = new AAS();
			qK(y);
			y.s(AAY.CapabilityProvider, typeof(VpN));
			M.g("MELMETRO.EXCELONLINEADOOPS.SELECT", typeof(VfJ));
			M.g("MELMETRO.EXCELONLINEADOOPS.DELETE", typeof(VfA));
			M.g("MELMETRO.EXCELONLINEADOOPS.UPDATE", typeof(Vfz));
			M.g("MELMETRO.EXCELONLINEADOOPS.INSERT", typeof(Vfd));
			M.g("MELMETRO.EXCELONLINEADOOPS.SHAREPOINTSITES", typeof(VfB));
			M.g("MELMETRO.EXCELONLINEADOOPS.LISTRESOURCES", typeof(VfX));
			M.g("MELMETRO.EXCELONLINEADOOPS.EXECUTEOPERATION", typeof(VfY));
			M.g("MELMETRO.EXCELONLINEADOOPS.TESTCONNECTION", typeof(Vfp));
			M.g("MELMETRO.EXCELONLINEADOOPS.LISTTABLES", typeof(VfK));
			M.g("MELMETRO.EXCELONLINEADOOPS.LISTCOLUMNS", typeof(VfT));
			M.g("COREOPS.CREATESCHEMA", typeof(pY));
		}

		public static dB g(RA connection, AAN options)
		{
			return VQl.g(connection, options, new Vfe(connection, null));
		}

		public static VmW uR()
		{
			throw new YW("Method unsupported.");
		}

		/// <summary>
		/// VpN.HR also calls qK on fresh settings before setting UsePagination, so any change here
		/// reaches the defaults and both pagination variants alike.
		/// </summary>
		public static void qK(AAS settings)
		{
			settings.s(AAY.DateTimeFormats, new string[1]
			{
				"dd/MM/yyyy'T'hh:mm:sszzz"
			});
			settings.s(AAY.ResolveObjectNames, UmA.g("ResolveObjectNames"));
			settings.s(AAY.AllColumnsSymbol, "*");
			settings.s(AAY.SupportsTransactions, false);
			settings.s(AAY.SupportsBatchOperations, false);
			settings.s(AAY.CaseSensitiveNames, false);
			settings.s(AAY.SupportsMetadataCache, true);
			settings.s(AAY.CatalogNames, new string[1]
			{
				"Workbook"
			});
			settings.s(AAY.MetadataProvider, typeof(Vfg));
			settings.s(AAY.ColumnAliases, new string[1]
			{
				"IsSharedDocument=shareddocument"
			});
			settings.s(AAY.SchemaScripts, new string[1]
			{
				"CreateSchema.RSB"
			});
			settings.s(AAY.SupportsCreateSchema, true);
			settings.s(AAY.QuoteStyle, UUp.bsf);
		}
	}
}
