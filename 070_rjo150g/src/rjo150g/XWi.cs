/*
 * A static constructor runs once: it gives l two option strings, registers an XWT through vD.X and
 * maps four name keys in S to XWC, XWn, XWu and XWQ. C# runs the field initializers for S and l
 * before that body, so both already exist when it uses them.
 */
using System;
namespace rjo150g {
	internal class XWi {
		static XWi() {
		    l.s("UndocumentedProperties=PageSize,UseManagedSecurityAPI");
            l.s("AllowMultipleSchemas=true");
            vD.X(new XWT());
            S.d("MELMETRO.LDAPADOOPS.STOREDPROCEDURES",typeof(rjo150g.XWC));
            S.d("MELMETRO.LDAPADOOPS.CREATETABLEFROMSCHEMA",typeof(rjo150g.XWn));
            S.d("MELMETRO.LDAPADOOPS.LDAP",typeof(rjo150g.XWu));
            S.d("MELMETRO.LDAPADOOPS.GETATTRIBUTES",typeof(rjo150g.XWQ));
		}

		public static bool L = false;
		public static bool y = false;
		public static string[] a = null;
		public static string[] E = null;
        public static XmQ<string,Type> S = new XmQ<string,Type>();
        public static XmQ<string,Type> X = null;
        public static Tp l = new Tp();
	}
}
