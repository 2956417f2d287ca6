/*
 * Holds static configuration for the data source. The static constructor registers service
 * settings into T and installs Bsc as the query-string producer. It maps each command name to its
 * implementing class in cfv and registers the functions handled by Bsu.
 */
namespace ck150R {
	using System.Web;
	using System;

	internal class Bsg {
		static public bool F = false;
		static public bool i = false;
		static public string[] g = new string[]{};
		static public string[] a = null;

		// Maps each command name to the class that implements it.
		static public BTB<string, System.Type> cfv = new BTB<string, System.Type>();

		static public BTB<string, System.Type> y = null;

		static public sv T = new sv();		// service settings used by the engine
		/// <summary>
		/// This runs once, before the first use of any static member, so all the registrations are
		/// in place before cfv or T is read.
		/// </summary>
		static Bsg () {

			T.U("ResultsIncludeSchema=FullSchema");

			T.U("RequiresStatementProcessing=false");
			T.U("SupportsMultipleSchemas=true");

			T.U("PreserveNameHierarchy=true");

			// query-language configuration
			KJ.T(new Bsc());

			// command-class configuration
			cfv.N("MELMETRO.COUCHBASEADOOPS.TESTCONNECTION", typeof(Bsr));
			cfv.N("MELMETRO.COUCHBASEADOOPS.LISTTABLES", typeof(BsH));
			cfv.N("MELMETRO.COUCHBASEADOOPS.LISTCOLUMNS", typeof(Bsv));
			cfv.N("MELMETRO.COUCHBASEADOOPS.SELECT", typeof(BsW));
			cfv.N("MELMETRO.COUCHBASEADOOPS.INSERT", typeof(Bsm));
			cfv.N("MELMETRO.COUCHBASEADOOPS.UPDATE", typeof(Bsa));
			cfv.N("MELMETRO.COUCHBASEADOOPS.DELETE", typeof(BsT));

			// custom function configuration
			sK.T(new Bsu("SUM", "double", 1, 1, true));
			// Every function takes exactly one argument (minimum and maximum are both 1). Each is
			// flagged as an aggregate, so Bsu.l reads its value from the row under the key built
			// from FT.p(expression).
			sK.T(new Bsu("AVG", "double", 1, 1, true));
			sK.T(new Bsu("MIN", "double", 1, 1, true));
			sK.T(new Bsu("MINDATE", "datetime", 1, 1, true));
			sK.T(new Bsu("MAX", "double", 1, 1, true));
			sK.T(new Bsu("COUNT", "int", 1, 1, true));
			sK.T(new Bsu("COUNT_DISTINCT", "int", 1, 1, true));
			sK.T(new Bsu("ARRAY_AGG", "string", 1, 1, true));
			sK.T(new Bsu("ARRAY_AGG_DISTINCT", "string", 1, 1, true));
		}
	}
}
