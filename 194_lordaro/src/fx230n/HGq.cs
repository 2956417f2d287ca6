/*
 * Registers two setting sets with W under the keys "true" and "false", which differ only in
 * sZy.enabled. PX returns the UsePagination property passed through OO.Bi.
 */
using MelmeTro;


namespace fx230n
{
	internal class HGq : sPE
	{
		public override void Po()
		{
			// Apart from enabled, these values match HGG.H, except that HGG.H also sets
			// elementname and appOwner.
			sZG pagedSettings = new sZG();
			pagedSettings.g(sZy.enabled, true);
			sZy item = sZy.enumformat;
			string[] array = new string[1];
			array[0] = "dd/MM/yyyy'T'hh:mm:sszzz";
			pagedSettings.g(item, array);
			pagedSettings.g(sZy.nativetype, sqa.L);
			pagedSettings.g(sZy.height, "*");
			pagedSettings.g(sZy.passthrough, false);
			pagedSettings.g(sZy.updatable, false);
			pagedSettings.g(sZy.createable, false);
			pagedSettings.g(sZy.required, true);
			sZy item2 = sZy.table;
			string[] array2 = new string[1];
			array2[0] = "Workbook";
			pagedSettings.g(item2, array2);
			pagedSettings.g(sZy.codefactory, typeof(HLi));
			sZy item3 = sZy.schemaReader;
			string[] array3 = new string[1];
			array3[0] = "CreateSchema.RSB";
			pagedSettings.g(item3, array3);
			pagedSettings.g(sZy.defaultSchema, true);
			this.W("true", pagedSettings);
			// A change to any shared value must be made in both sets, or the two keys will differ
			// in more than enabled.
			sZG unpagedSettings = new sZG();
			unpagedSettings.g(sZy.enabled, false);
			sZy item4 = sZy.enumformat;
			string[] array4 = new string[1];
			array4[0] = "dd/MM/yyyy'T'hh:mm:sszzz";
			unpagedSettings.g(item4, array4);
			unpagedSettings.g(sZy.nativetype, sqa.L);
			unpagedSettings.g(sZy.height, "*");
			unpagedSettings.g(sZy.passthrough, false);
			unpagedSettings.g(sZy.updatable, false);
			unpagedSettings.g(sZy.createable, false);
			unpagedSettings.g(sZy.required, true);
			sZy item5 = sZy.table;
			string[] array5 = new string[1];
			array5[0] = "Workbook";
			unpagedSettings.g(item5, array5);
			unpagedSettings.g(sZy.codefactory, typeof(HLi));
			sZy item6 = sZy.schemaReader;
			string[] array6 = new string[1];
			array6[0] = "CreateSchema.RSB";
			unpagedSettings.g(item6, array6);
			unpagedSettings.g(sZy.defaultSchema, true);
			this.W("false", unpagedSettings);
		}

		protected internal override string PX()
		{
			string result = OO.Bi(base.Pm().Lw("UsePagination"));
			return result;
		}
	}
}
