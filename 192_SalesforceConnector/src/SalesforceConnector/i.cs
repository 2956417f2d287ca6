/*
 * Decides whether a SOQL query's object qualifies for PK chunking, and holds the per-batch
 * settings stored on a connection. IsPkChunkingEnabled needs an ungrouped, unscoped query, the
 * EnablePKChunking setting and a true result from IsExcludedObject. IsExcludedObject accepts
 * custom objects and standard objects from lists that widen with the API version. BatchQueryInfo
 * is the value BatchQueryExecutor stores under a batch key and BatchQueryKeys reads back.
 */
using System;
using System.Globalization;
using System.Linq;

namespace SalesforceConnector
{
	internal class PkChunkingObjects
	{
		/// <summary>
		/// Lower-case object names grouped by the lowest API version at which IsExcludedObject
		/// accepts them; baseObjects apply at every version.
		/// </summary>
		private static string[] baseObjects;
		private static string[] objectsV50;
		private static string[] objectsV51;
		private static string[] objectsV53;
		private static string[] objectsV54;
		private static string[] objectsV55;
		private static string[] objectsV57;

		static PkChunkingObjects()
		{
			PkChunkingObjects.baseObjects = new string[]
			{
				"account",
				"campaign",
				"campaignmember",
				"case",
				"contact",
				"lead",
				"loginhistory",
				"opportunity",
				"task",
				"user"
			};
			PkChunkingObjects.objectsV50 = new string[]
			{
				"accountcontactrelation",
				"accountteammember",
				"aivisitsummary",
				"asset",
				"b2bmktactivity",
				"b2bmktprospect",
				"candidateanswer",
				"casearticle",
				"casecomment",
				"conversationentry",
				"einsteinanswerfeedback",
				"emailmessage",
				"engagementscore",
				"event",
				"eventrelation",
				"feeditem",
				"individual",
				"leadinsight",
				"livechattranscript",
				"loyaltyledger",
				"loyaltymembercurrency",
				"loyaltymembertier",
				"loyaltypartnerproduct",
				"loyaltyprogrammember",
				"loyaltyprogrampartner",
				"note",
				"objectterritory2association",
				"opportunitycontactrole",
				"opportunityhistory",
				"opportunitylineitem",
				"opportunitysplit",
				"opportunityteammember",
				"pricebook2",
				"pricebookentry",
				"product2",
				"quicktext",
				"quote",
				"quotelineitem",
				"replytext",
				"scoreintelligence",
				"termdocumentfrequency",
				"transactionjournal",
				"userrole",
				"voicecall",
				"workorder",
				"workorderlineitem"
			};
			PkChunkingObjects.objectsV51 = new string[]
			{
				"claim",
				"claimparticipant",
				"contractlineitem",
				"customerproperty",
				"insurancepolicy",
				"insurancepolicyasset",
				"insurancepolicyparticipant",
				"productconsumed",
				"productrequired",
				"servicecontract"
			};
			PkChunkingObjects.objectsV53 = new string[]
			{
				"assignedresource",
				"conversationdefinitioneventlog",
				"linkedarticle",
				"mlretrainingfeedback",
				"taskrelation",
				"voicecallrecording",
				"webcart",
				"workloadunit"
			};
			PkChunkingObjects.objectsV54 = new string[]
			{
				"changerequest",
				"incident",
				"order",
				"orderitem",
				"problem",
				"workplan",
				"workplantemplate"
			};
			PkChunkingObjects.objectsV55 = new string[]
			{
				"contentdistribution",
				"contentdocument",
				"contentversion",
				"conversationreason",
				"conversationreasonexcerpt",
				"conversationreasongroup",
				"loyaltyaggrpointexprledger",
				"loyaltyprogrammbrpromotion",
				"loyaltyprogrampartnerledger",
				"voucher"
			};
			PkChunkingObjects.objectsV57 = new string[]
			{
				"caserelatedissue",
				"changerequestrelatedissue",
				"changerequestrelateditem",
				"contract",
				"entitlement",
				"incidentrelateditem",
				"problemincident",
				"problemrelateditem"
			};
		}

		private PkChunkingObjects()
		{
		}

		/// <summary>
		/// Names ending in __c return true before any version check. The version is AG's result for
		/// apiVersion, with 58.0 as the second argument, truncated by the int cast, so 54.9 counts
		/// as 54. For example, quote needs at least 50, voucher at least 55 and contract at least
		/// 57.
		/// </summary>
		public static bool IsExcludedObject(string apiVersion, string objectName)
		{
			// Lower-casing lets mixed-case names such as Account match the lower-case lists.
			string b = objectName.ToLower();
			if (b.EndsWith("__c"))
			{
				return true;
			}
			int num = (int)DataUtils.AG(apiVersion, double.Parse("58.0", CultureInfo.InvariantCulture));
			if (PkChunkingObjects.baseObjects.Any(new Func<string, bool>(b.Equals)))
			{
				return true;
			}
			if (num >= 50)
			{
				if (PkChunkingObjects.objectsV50.Any(new Func<string, bool>(b.Equals)))
				{
					return true;
				}
			}
			if (num >= 51)
			{
				if (PkChunkingObjects.objectsV51.Any(new Func<string, bool>(b.Equals)))
				{
					return true;
				}
			}
			if (num >= 53)
			{
				if (PkChunkingObjects.objectsV53.Any(new Func<string, bool>(b.Equals)))
				{
					return true;
				}
			}
			if (num >= 54)
			{
				if (PkChunkingObjects.objectsV54.Any(new Func<string, bool>(b.Equals)))
				{
					return true;
				}
			}
			if (num >= 55)
			{
				if (PkChunkingObjects.objectsV55.Any(new Func<string, bool>(b.Equals)))
				{
					return true;
				}
			}
			return num >= 57 && PkChunkingObjects.objectsV57.Any(new Func<string, bool>(b.Equals));
		}

		/// <summary>
		/// Conditions are evaluated left to right, so grouped or scoped queries return false before
		/// the setting is read; ES gets true as its second argument here.
		/// </summary>
		public static bool IsPkChunkingEnabled(ConnectionHandle connection, string objectName, bool grouped, bool scoped)
		{
			return !grouped && !scoped && connection.ES("EnablePKChunking", true) && PkChunkingObjects.IsExcludedObject(ConnectionConfigurator.GetApiVersion(connection), objectName);
		}

		/// <summary>
		/// Only SoapFaultException becomes false; any other exception from QueryMetadata.AB
		/// propagates to the caller.
		/// </summary>
		public static bool CanRunAsBatch(IStatementContext context)
		{
			bool flag;
			try
			{
				flag = QueryMetadata.AB(context);
			}
			catch (SoapFaultException)
			{
				flag = false;
			}
			return flag;
		}
	}

	/// <summary>
	/// Fields are fixed at construction. The parameter order is batchId, queryId, chunkSize,
	/// parallel, and BatchQueryExecutor passes its mode in the queryId slot.
	/// </summary>
	internal sealed class BatchQueryInfo : BatchInfoBase
	{
		private readonly int chunkSize;
		private readonly string batchId;
		private readonly string queryId;
		private readonly bool parallel;

		internal BatchQueryInfo(string batchId, string queryId, int chunkSize, bool parallel)
		{
			this.batchId = batchId;
			this.chunkSize = chunkSize;
			this.parallel = parallel;
			this.queryId = queryId;
		}

		public void Reset()
		{
		}

		public int GetChunkSize()
		{
			return this.chunkSize;
		}

		public bool IsParallel()
		{
			return this.parallel;
		}

		/// <summary>
		/// Returns whatever was passed as queryId; when built by BatchQueryExecutor, that is the
		/// mode string.
		/// </summary>
		public string GetQueryId()
		{
			return this.queryId;
		}
	}
}
