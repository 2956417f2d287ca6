/*
 * Holds static settings for the SQLite operations. The static constructor writes the query
 * processor settings into Q, registers a png with Hm, and maps the LISTTABLES, LISTCOLUMNS and
 * LISTVIEWS operation names to pKd, pKH and pKz in l.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Resources;
using MelmeTro;
namespace nortedex {
	internal class pnU {
		static pnU() {
			Q.v(@"QueryProcessor=System.Data.SQLite");
			Q.v(@"AltQueryProcessor=System.Data.SQLite.SQLiteFactory,System.Data.SQLite;" + ba.f.g());
			Q.v(@"IndividualInsert=False");
			Hm.l(new png());
			l.y(@"MELMETRO.SQLITEADOOPS.LISTTABLES", typeof(pKd));
			l.y(@"MELMETRO.SQLITEADOOPS.LISTCOLUMNS", typeof(pKH));
			l.y(@"MELMETRO.SQLITEADOOPS.LISTVIEWS", typeof(pKz));
		}
		public static bool U = true;
		public static bool p = true;
		public static string[] J = null;
		public static string[] t = null;
		/// <summary>
		/// Static field initialisers run before the static constructor body, so l and Q exist when
		/// the registrations run.
		/// </summary>
		public static pra<string, System.Type> l = new pra<string, System.Type>();
		public static pra<string, System.Type> n = null;
		public static KU Q = new KU();
	}
}
