using System;
//custom using

namespace rxo200P
{
	sealed class WgZ : WgU
	{
		iPF relationships;

		public WgZ(WXe source, object context) : base(source, context)
		{
			diq.vL("xl/_rels/workbook.xml.rels");
			relationships = new iPF();
		}

		public override void EG(string name, bool flag)
		{
			if (name.Equals("Relationship")) {
				//<Relationship 
				//Id="IDABCD" 
				//Type="http://schemas.openxmlformats.org/officeDocument/2006/customXml" 
				//Target="/customXML/item1.xml" />
				iRX.r(relationships, dir.Ge("Id").ToUpper(), dir.Ge("Target"));
			}
		}

		public string t(string id)
		{
			string result;
			if (relationships.ContainsKey(id.ToUpper())) {
				string target = (string)iRX.l(relationships, id.ToUpper());
				if (target.StartsWith("/")) {	//absolute targets point into the package root, relative ones are under 'xl'.
					//[inconsistent between .xlsm and .xlsx where .xlsm is relative.]
					result = iPV.V(target, 1);
				}else{
					result = "xl/" + target;
				}

			}else{
				result = null;
			}
			return result;
		}
	}
}
