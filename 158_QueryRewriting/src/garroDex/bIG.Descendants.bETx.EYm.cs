/*
 * Turns the base settings into a lookup of one entry and writes that entry back as one row per
 * attribute value.
 */
using garroDex;
namespace garroDex
{
	internal class EYm : EYl
	{
		protected internal override void Yx(Epu settings)
		{
			string baseDn;
			string dn;
			// Without a dn, BaseDN passed through lA.Sh is used instead, and either value is
			// combined with Server by EYY.p. An empty filter becomes objectClass=*, and Scope is
			// always BASEOBJECT.
			bool hasValue = !lA.jw(settings.kH("dn"));
			if ((!hasValue))
			{
				baseDn = lA.Sh(settings.kH("BaseDN"), "");
				baseDn = EYY.p(baseDn, settings.kH("Server"));
				settings.@is("dn", baseDn);
			}
			else
			{
				dn = lA.Sh(settings.kH("dn"), "");
				dn = EYY.p(dn, settings.kH("Server"));
				settings.@is("dn", dn);
			}
			hasValue = !lA.jw(settings.kH("filter"));
			if ((!hasValue))
			{
				settings.@is("filter", "objectClass=*");
			}
			settings.@is("Scope", "BASEOBJECT");
		}
		
		protected internal override void YA(Epu result)
		{
			// Values are copied out of result before T.YE().kZ("*") runs, and rows are written
			// afterwards. An attribute with two values gives two rows, and one with none gives no
			// row.
			string[] attributeNames = result.kt("*");
			gYD<gYD<string>> values = new gYD<gYD<string>>();
			for (int nameIndex = 0; nameIndex < attributeNames.Length; nameIndex++)
			{
				gYD<string> attributeValues = new gYD<string>();
				for (int valueIndex = 0; valueIndex < result.km(attributeNames[nameIndex]); valueIndex++)
				{
					attributeValues.Add(result.iE(attributeNames[nameIndex], valueIndex));
				}
				values.Add(attributeValues);
			}
			T.YE().kZ("*");
			for (int nameIndex = 0; nameIndex < attributeNames.Length; nameIndex++)
			{
				for (int valueIndex = 0; valueIndex < values.ix(nameIndex).AO(); valueIndex++)
				{
					T.Dx("AttributeName#", attributeNames[nameIndex]);
					T.Dx("AttributeValue#", values.ix(nameIndex).ix(valueIndex));
					T.Yi();
				}
			}
		}
	}
}
