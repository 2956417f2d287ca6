/*
 * Holds the provider's static configuration. CreateChain builds a chain in which each new
 * component is given the one before it, and returns the outermost one. Operations maps upper-case
 * operation names to the types that run them. DefaultOptions is filled once by the static
 * constructor through SetDefaults, and erU applies SetDefaults to its own option sets.
 */
namespace dno200d
{
	internal class erP
	{
		public static As CreateChain(Bz connection, xyU mode)
		{
			As currRes;
			
			// Mode C puts the wed stage between the tokenizer and the writer; any other mode
			// passes the tokenizer straight to the writer. Both chains end with eNt as the
			// outermost stage.
			if ((mode == xyU.C))
			{
				xmB jdbcBackend = new xmB(connection, null);
				xmF tokenizer = new xmF(connection, jdbcBackend);
				wed parser = new wed(connection, tokenizer);
				jw writer = new jw(connection, parser);
				qG jammer = new qG(connection, writer);
				eNt functionprocessor = new eNt(connection, jammer);
				currRes = functionprocessor;
			}
			else
			{
				xmB jdbcBackend = new xmB(connection, null);
				xmF tokenizer = new xmF(connection, jdbcBackend);
				jw writer = new jw(connection, tokenizer);
				qG jammer = new qG(connection, writer);
				eNt functionprocessor = new eNt(connection, jammer);
				currRes = functionprocessor;
			}

			return currRes;
		}
	
		public static wwF<string, System.Type> Operations = new wwF<string, System.Type>();
		/// <summary>
		/// ExtraOperations starts as null and is not filled in this class.
		/// </summary>
		public static wwF<string, System.Type> ExtraOperations = null;

		public static xyL DefaultOptions = new xyL();

		/// <summary>
		/// Writes the shared defaults into the given options, such as date formats, the key column
		/// names and erU as the option-set type.
		/// </summary>
		public static void SetDefaults(xyL options)
		{
	    options.O(xyt.GD, "*");
	    options.O(xyt.SW, true);
	    options.O(xyt.WH, typeof(ery));
	    options.O(xyt.a, true);
	    options.O(xyt.dx, xAm.o);
	    options.O(xyt.Bt, new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz", "yyyy-MM-dd" });
	    options.O(xyt.HN, new string[] { "Filter", "QueryOptions", "InlineColumns", "InlineData", "DirectUrl", "SavedSearchId" });
	    options.O(xyt.MU, "Password");
	    options.O(xyt.T, true);
	    options.O(xyt.ar, new string[] { "CreateSavedSearchSchema.RSB", "CreateRestletSchema.RSB" });
	    options.O(xyt.pG, new string[] { "COUNT" });
	    options.O(xyt.ipaten, new string[] { "LastModifiedDate", "LastModified" });
	    options.O(xyt.KT, true);
	    options.O(xyt.mService, true);
	    options.O(xyt.E, true);
	    options.O(xyt.S, true);
	    options.O(xyt.Y, true);
	    options.O(xyt.ek, new string[] { "AccountId" });
	    options.O(xyt.sPM, new string[] { "SupportGetDeleted=SupportGetDeleted" });
	    options.O(xyt.Apos, true);
	    options.O(xyt.Q, typeof(erU));
		}
		
		/// <summary>
		/// Runs before the first use of erP, so DefaultOptions and Operations are filled before any
		/// lookup.
		/// </summary>
		static erP()
		{
	    erP.SetDefaults(erP.DefaultOptions);

	    // Keys are full upper-case operation names; a lookup must use the same spelling.
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.GETCONSOLIDATEDEXCHANGERATE", typeof(eAs));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.CREATERESTLETSCHEMA", typeof(eAU));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.CREATESAVEDSEARCHSCHEMA", typeof(eAP));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.DELETE", typeof(eAy));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.ENUMERATIONVALUES", typeof(eAL));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.EXECUTELOGOUT", typeof(eAt));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.EXECUTEOPERATION", typeof(eAq));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.EXECUTERESTLET", typeof(eAd));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.EXECUTESAVEDSEARCH", typeof(eAK));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.GETBUDGETEXCHANGERATE", typeof(eAo));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.GETCUSTOMFIELDINFORMATION", typeof(eAG));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.GETCUSTOMRECORDINFORMATION", typeof(eAz));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.GETCUSTOMSEGMENTINFORMATION", typeof(eNC));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.GETCUSTOMTRANSACTIONINFORMATION", typeof(eNx));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.GETDELETED", typeof(eNw));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.GETEXTRATABLEINFO", typeof(eNm));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.GETEXTRACOLUMNINFO", typeof(eNe));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.GETPOSTINGTRANSACTIONSUMMARY", typeof(eNA));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.GETSAVEDSEARCHES", typeof(eNN));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.GETTRANSACTIONS", typeof(eNB));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.INSERT", typeof(eNv));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.LISTCOLUMNS", typeof(eNh));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.LISTTABLES", typeof(eNy));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.SELECT", typeof(eNj));
	    erP.Operations.q("MELMETRO.NETSUITEADOOPS.UPDATE", typeof(eBw));
			erP.Operations.q("MELMETRO.NETSUITEADOOPS.SUITEQLQUERY", typeof(eri));
	    
			// The REST-side listing operations resolve to erA for columns and erN for tables.
			erP.Operations.q("MELMETRO.NETSUITERESTOPS.LISTCUSTOMFIELDS", typeof(erA));
	    erP.Operations.q("MELMETRO.NETSUITERESTOPS.LISTCUSTOMTABLES", typeof(erN));
			erP.Operations.q("MELMETRO.NETSUITERESTOPS.TESTCONNECTION", typeof(erh));
	    // The schema operation lives in a different key prefix from the NetSuite operations.
	    erP.Operations.q("COREOPS.CREATESCHEMA", typeof(tL));

		}
	}
}
