using System;
//custom using

namespace rxo200P
{
	sealed class Wgc : WgU
	{
		string currentName;
		string currentSheetId;

		//Key: Name, Value: SheetEntry
		ked<SheetEntry> sheets = new ked<SheetEntry>();

		//WorksheetCount_Named / DefinedNames
		ked<DefinedName> definedNames = new ked<DefinedName>();

		bool date1904 = false;

		public Wgc(WXe source, object context) : base(source, context)
		{
			diq.vL("xl/workbook.xml");
		}

		public string t(string name)
		{
			for(int i = 0; i < sheets.EL(); i++)
			{
				SheetEntry entry = sheets.GD(i);
				if (LF.CY(entry.Name, name)) {
					return entry.RelationId;
				}
			}

			return null;
		}

		public override void EG(string name, bool flag)
		{
			//<workbook>
			//	<sheets>
			//		<sheet/>
			//	</sheets>
			//	<definedNames>
			//		<definedName/>
			//	</definedNames>
			//</workbook>

			if (name.Equals("sheet"))		//<sheet>
			{
				string sheetName = LF.Sp(dir.Ge("name"));	//sheet name
				string sheetId = dir.Ge("sheetId");
				string relationId = dir.Ge("id");		//r:id
				SheetEntry entry = new SheetEntry();
				entry.Name = sheetName;
				entry.Id = sheetId;
				entry.RelationId = relationId;
				sheets.Add(entry);
			}
			else if (name.Equals("workbookPr"))	//<workbookPr> //[not sheet]
			{
				if ("1".Equals(dir.Ge("date1904")) || "true".Equals(dir.Ge("date1904"))) {
					this.date1904 = true;
				}
			}
			else if (name.Equals("definedName"))	//<definedName>
			{
				currentName = dir.Ge("name");	//establish DEF range
				currentSheetId = dir.Ge("localSheetId");
				diu = true;	//Evaluates content during trailing event
			}
		}

		public override void EE(string name, bool flag)
		{
			if (name.Equals("definedName"))		//</definedName>
			{
				diu = false;

				DefinedName entry = new DefinedName();
				entry.Name = currentName;

				//only valid for SHEET-level names
				entry.LocalSheetId = currentSheetId;

				entry.Reference = dis.ToString();
				if (!LF.Pb(currentName, "", true)) {
					definedNames.Add(entry);
				}
				dis.h(0);
			}
		}

		public string F(string name)
		{
			//Sheet scope
			//For reference: 
			//<workbook xmlns="http://schemas.openxmlformats.org/spreadsheetml/2006/main" 
			//xmlns:x="http://schemas.openxmlformats.org/spreadsheetml/2006/main" 
			//xmlns:r="http://schemas.openxmlformats.org/officeDocument/2006/relationships">

			//  <sheets>
			//		<sheet name="Sheet1" sheetId="1" state="hidden" r:id="relid"/>
			//  </sheets>

			//  <definedNames>
			//		<definedName name="rng" localSheetId="0">Sheet1!$E$5:$E$7</definedName>
			//  </definedNames>
			//</workbook>

			//Cell scope
			//If we 'see' a SHEET prefix, assume that.
			string sheet = null;
			string range = name;
			if (name.Contains("!")) {
				string[] chTokens = iPV.t(name, "!");
				if (chTokens != null && chTokens.Length == 2) {
					sheet = chTokens[0];
					range = chTokens[1];
				}
			}

			for(int i = 0; i < definedNames.EL(); i++)
			{
				DefinedName entry = this.definedNames.GD(i);
				if (LF.CY(entry.Name, range)) {
					if (sheet != null) {
						int sheetIndex = LF.Ch(entry.LocalSheetId, -1);
						if (sheetIndex != -1 && sheetIndex < sheets.EL() && LF.CY(sheet, sheets.GD(sheetIndex).Name)) {
							return entry.Reference;
						}
					}else{
						return entry.Reference;
					}
				}
			}

			return null;
		}

		public bool o()
		{
			bool result = date1904;
			return result;
		}

		sealed class SheetEntry
		{
			public string Name;		//sheet name
			public string Id;
			public string RelationId;		//r:id

			public SheetEntry(){}
		}

		sealed class DefinedName
		{
			public string Name;		//definedName
			public string LocalSheetId;
			public string Reference;

			public DefinedName(){}
		}
	}
}
