/*
 * Holds the static configuration of the Exchange provider: a map from command names to executor
 * types, the default settings, and a factory for the handler chain. The static constructor fills
 * the defaults before registering commands, so both are ready the first time the class is used.
 * The schema generator starts its ews settings from DefaultSettings and calls ApplyDefaults again
 * for msgraph.
 */
using System;


namespace belmelia 
{
	internal class ExchangeProviderConfiguration 
	{
		/// <summary>
		/// Keyed by upper-case dotted command names; the ADDATTACHMENTS entry points to
		/// ExchangeAddAttachmentsExecutor.
		/// </summary>
		public static vJd<string, Type> CommandTypes;
		
		/// <summary>
		/// Set to null in the static constructor and not filled in this class.
		/// </summary>
		public static vJd<string, Type> ExtendedCommandTypes;
		
		public static vvM DefaultSettings;

		static ExchangeProviderConfiguration() 
		{
			CommandTypes = new vJd<string, Type>();
			ExtendedCommandTypes = null;
			DefaultSettings = new vvM();
			ApplyDefaults(DefaultSettings);
			
			CommandTypes.k("MELMETRO.EXCHANGEADOOPS.SELECT", typeof(AUl));
			CommandTypes.k("MELMETRO.EXCHANGEADOOPS.ADD", typeof(AUO));
			CommandTypes.k("MELMETRO.EXCHANGEADOOPS.UPDATE", typeof(AUx));
			CommandTypes.k("MELMETRO.EXCHANGEADOOPS.DELETE", typeof(AUB));
			CommandTypes.k("MELMETRO.EXCHANGEADOOPS.INSERTUPDATEATTENDEES", typeof(AUW));
			CommandTypes.k("MELMETRO.EXCHANGEADOOPS.EXECUTEOPERATION", typeof(AUM));
			CommandTypes.k("MELMETRO.EXCHANGEADOOPS.TESTCONNECTION", typeof(AUJ));
			CommandTypes.k("MELMETRO.COREOPS.CREATESCHEMA", typeof(GM));
			CommandTypes.k("MELMETRO.OUTLOOKADOOPS.EXECUTESEARCH", typeof(AHU));
			CommandTypes.k("MELMETRO.OUTLOOKADOOPS.OUTLOOKREPORTS", typeof(AHF));
			CommandTypes.k("MELMETRO.OUTLOOKADOOPS.EXECUTEINSERT", typeof(AUG));
			CommandTypes.k("MELMETRO.OUTLOOKADOOPS.EXECUTEUPDATE", typeof(AHH));
			CommandTypes.k("MELMETRO.OUTLOOKADOOPS.EXECUTEDELETE", typeof(AUp));
			CommandTypes.k("MELMETRO.OUTLOOKADOOPS.LISTTABLES", typeof(AHM));
			CommandTypes.k("MELMETRO.OUTLOOKADOOPS.LISTCOLUMNS", typeof(AHB));
			CommandTypes.k("MELMETRO.OUTLOOKADOOPS.LISTVIEWS", typeof(AHW));
			CommandTypes.k("MELMETRO.OUTLOOKADOOPS.TESTCONNECTION", typeof(AHz));
			CommandTypes.k("MELMETRO.OUTLOOKADOOPS.EXECUTEOPERATION", typeof(AUz));
			CommandTypes.k("MELMETRO.OUTLOOKADOOPS.FETCHADDITIONALUSERFIELDS", typeof(AHQ));
			CommandTypes.k("MELMETRO.OUTLOOKADOOPS.ADDATTACHMENTS", typeof(ExchangeAddAttachmentsExecutor));
			CommandTypes.k("MELMETRO.OUTLOOKADOOPS.DELETEATTACHMENT", typeof(AvF));
		}

		/// <summary>
		/// Builds nested handlers from HTN outward to zz, each wrapping the one before it. Mode
		/// vvQ.K, compared by reference, inserts vcl between HTr and HHS. In that mode, when the
		/// schema setting matches msgraph through rH.Dm, the chain is also wrapped in AHl. Any
		/// other mode gets the four-handler chain.
		/// </summary>
		public static rY CreateHandlerChain(SA settings, vvQ mode) 
		{
			rY chain;
			if (object.ReferenceEquals(mode, vvQ.K)) {
				rY baseHandler = new HTN(settings, null);
				rY secondHandler = new HTr(settings, baseHandler);
				rY thirdHandler = new vcl(settings, secondHandler);
				rY fourthHandler = new HHS(settings, thirdHandler);
				rY outerHandler = new zz(settings, fourthHandler);
				if (rH.Dm(settings.aI("schema"), "msgraph")) {
					chain = new AHl(settings, outerHandler);
				} else {
					chain = outerHandler;
				}
			} else {
				rY baseHandler = new HTN(settings, null);
				rY secondHandler = new HTr(settings, baseHandler);
				rY thirdHandler = new HHS(settings, secondHandler);
				rY outerHandler = new zz(settings, thirdHandler);
				chain = outerHandler;
			}
			return chain;
		}

		/// <summary>
		/// Applies the shared defaults to settings in place. It runs for DefaultSettings and again
		/// for the msgraph schema, so both start from the same values.
		/// </summary>
		public static void ApplyDefaults(vvM settings) 
		{
			QzI.c(settings);
			
			settings.i(vvW.MetadataTypes, new string[] { "Tables", "Views", "Columns" });
			
			settings.i(vvW.SupportsMetadataCache, true);
			
			settings.i(vvW.SupportsStoredProcedures, true);
			
			settings.i(vvW.DefaultColumns, "*");
			
			settings.i(vvW.SchemaGeneratorType, typeof(ExchangeSchemaGenerator));
			
			settings.i(vvW.PseudoColumns, new string[] { "UserId", "GroupId", "Filter", "QueryOptions", "InlineColumns", "InlineData", "DirectUrl", "ImpersonationUser", "ImpersonationType", "SendMeetingInvitations", "ParentFolderName" });
			
			settings.i(vvW.QueryOptimizations, HYd.o("ReplaceOrLogicalOperatorWithInClause"));
		}

		/// <summary>
		/// Returns a new AHB on each call, the same type registered for OUTLOOKADOOPS.LISTCOLUMNS.
		/// </summary>
		public static Yl CreateListColumnsCommand() 
		{
			Yl command = new AHB();
			return command;
		}
	}
}
