/*
 * Static registry for the connector. Its static constructor records settings in A, registers an
 * Mrz with FF.x, maps seven upper-case operation names in f to their handler classes, and
 * registers nine MFS function definitions through rq.r. W and D start as null, and S is an empty
 * array.
 */
using System;
namespace taldeza {
	/// <summary>
	/// MFL defines information on the data entities and methods.
	/// </summary>
	internal class MFL {
		public static bool x = false;
		public static bool p = false;
		public static string[] S = new string[0] {
		};

		public static string[] W = null;
		/// <summary>
		/// Operation name to handler type. For example, the SELECT entry maps to MFA and
		/// TESTCONNECTION to MFI.
		/// </summary>
		public static Myk<string, Type> f = new Myk<string, Type>();

		public static Myk<string, Type> D;
		public static rj A = new rj();

		#region Constructor, Destructor		

		static MFL() {
			A.s("ResultsIncludeSchema=FullSchema");
			A.s("RequiresStatementProcessing=false");
			A.s("SupportsMultipleSchemas=true");
			A.s("PreserveNameHierarchy=true");
			FF.x(new Mrz());

			f.j("MELMETRO.COUCHBASEADOOPS.TESTCONNECTION", typeof(MFI));
			f.j("MELMETRO.COUCHBASEADOOPS.LISTTABLES", typeof(MFW));
			f.j("MELMETRO.COUCHBASEADOOPS.LISTCOLUMNS", typeof(MFt));
			f.j("MELMETRO.COUCHBASEADOOPS.SELECT", typeof(MFA));
			f.j("MELMETRO.COUCHBASEADOOPS.INSERT", typeof(MFM));
			f.j("MELMETRO.COUCHBASEADOOPS.UPDATE", typeof(MFj));
			f.j("MELMETRO.COUCHBASEADOOPS.DELETE", typeof(MFc));
			// Every definition takes one argument, ordinal 1 and isAggregate true, so MFS.T takes
			// its aggregate branch for each of them.
			rq.r(new MFS("SUM", "double", 1, 1, true));
			rq.r(new MFS("AVG", "double", 1, 1, true));
			rq.r(new MFS("MIN", "double", 1, 1, true));
			rq.r(new MFS("MINDATE", "datetime", 1, 1, true));
			rq.r(new MFS("MAX", "double", 1, 1, true));
			rq.r(new MFS("COUNT", "int", 1, 1, true));
			rq.r(new MFS("COUNT_DISTINCT", "int", 1, 1, true));
			rq.r(new MFS("ARRAY_AGG", "string", 1, 1, true));
			rq.r(new MFS("ARRAY_AGG_DISTINCT", "string", 1, 1, true));
		}

		#endregion Constructor, Destructor
	} // class
} // namespace
