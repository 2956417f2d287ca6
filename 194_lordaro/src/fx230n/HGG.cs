/*
 * Holds static registration tables for the connector. The static constructor fills H with table
 * settings and fills E with operation names mapped to their handler types, such as UPDATE to HGC
 * and SHAREPOINTSITES to HGJ. i delegates to HMZ.s with a new HLE built on the connection.
 */
using System;
using MelmeTro;
using MelmeTro.ConnectionFramework;
using MelmeTro.QueryFramework;

namespace fx230n
{
	internal class HGG
	{
		/// <summary>
		/// Static field initializers run before this body, so H is replaced here by a second sZG,
		/// while E keeps the instance its initializer created.
		/// </summary>
		static HGG()
		{
			HGG.H = new sZG();
			sZy item = sZy.enumformat;
			string[] array = new string[1];
			array[0] = "dd/MM/yyyy'T'hh:mm:sszzz";
			HGG.H.g(item, array);
			HGG.H.g(sZy.nativetype, sqa.L);
			HGG.H.g(sZy.height, "*");
			HGG.H.g(sZy.passthrough, false);
			HGG.H.g(sZy.updatable, false);
			HGG.H.g(sZy.createable, false);
			HGG.H.g(sZy.required, true);
			sZy item2 = sZy.table;
			string[] array2 = new string[1];
			array2[0] = "Workbook";
			HGG.H.g(item2, array2);
			HGG.H.g(sZy.codefactory, typeof(HLi));
			sZy item3 = sZy.elementname;
			string[] array3 = new string[1];
			array3[0] = "IsSharedDocument=shareddocument";
			HGG.H.g(item3, array3);
			sZy item4 = sZy.schemaReader;
			string[] array4 = new string[1];
			array4[0] = "CreateSchema.RSB";
			HGG.H.g(item4, array4);
			HGG.H.g(sZy.defaultSchema, true);
			HGG.H.g(sZy.appOwner, typeof(HGq));
			HGG.E.i("MELMETRO.EXCELONLINEADOOPS.SELECT", typeof(MIVAVIK));
			HGG.E.i("MELMETRO.EXCELONLINEADOOPS.DELETE", typeof(HLF));
			HGG.E.i("MELMETRO.EXCELONLINEADOOPS.UPDATE", typeof(HGC));
			HGG.E.i("MELMETRO.EXCELONLINEADOOPS.INSERT", typeof(HGW));
			HGG.E.i("MELMETRO.EXCELONLINEADOOPS.SHAREPOINTSITES", typeof(HGJ));
			HGG.E.i("MELMETRO.EXCELONLINEADOOPS.LISTRESOURCES", typeof(HGb));
			HGG.E.i("MELMETRO.EXCELONLINEADOOPS.EXECUTEOPERATION", typeof(HLZ));
			HGG.E.i("MELMETRO.EXCELONLINEADOOPS.TESTCONNECTION", typeof(HGM));
			HGG.E.i("MELMETRO.EXCELONLINEADOOPS.LISTTABLES", typeof(HGt));
			HGG.E.i("MELMETRO.EXCELONLINEADOOPS.LISTCOLUMNS", typeof(HGa));
			HGG.E.i("COREOPS.CREATESCHEMA", typeof(ZC));
		}

		public static Pb i(Ca connection, sZC schema)
		{
			return HMZ.s(connection, schema, new HLE(connection, null));
		}


		public static avF<string, Type> E = new avF<string, Type>();

		public static avF<string, Type> F = null;

		public static sZG H = new sZG();
	}
}
