/*
 * Static setup for the connector, run once in lCB's static constructor. It fills u with aggregate
 * names and r with "key=value" feature properties, and maps uppercase operation names to their
 * operation classes in H. It also registers one lCl per function with II.H. An lCl computes
 * nothing: it returns a value already present in the row, found under a lowercased attribute name
 * taken from the expression.
 */
using System;
using rsscommon150L;
using rssglobal150L;
using rssproto150L;
using rsstypes150L;
using rssdata150L;

namespace rfo150L
{
	internal class lCB
	{
		public static bool l;
		public static bool V;
		public static string[] u;
		public static string[] cpt;
		public static ltq<string, Type> H;
		public static ltq<string, Type> a;
		public static IS r;

		static lCB()
		{
			l = false;
			V = true;
			// The aggregate names here are the same ones registered below as lCl functions.
			u = new string[] {
				"SUM",
				"COUNT",
				"AVG",
				"MIN",
				"MAX",
				"COUNT_DISTINCT"
			};
			cpt = new string[] { "CreateReportSchema.RSB" };
			H = new ltq<string, Type>();
			a = null;
			r = new IS();
			// Each entry is a single "key=value" string. Some values are comma-separated lists,
			// such as the replication columns and skipped tables.
			r.r("IsJoinSupport=true");
			r.r("IsBulkModeSupport=true");
			r.r("UndocumentedProperties=AccessToken");
			r.r("PseudoColumns=SOQL,ExternalIdColumn,Type,SFRealtionshipType");
			r.r("UseOAuth=*");
			r.r("XAuthProperties=User,Password");
			r.r("UseOAuthForSchemaQuery=true");
			r.r("ReplicationTimeCheckColumn=SystemModstamp,LastModifiedDate,CreatedDate,LoginTime");
			r.r("ReplicationSupportDeleted=true");
			r.r("ReplicationSkipGetDeleted=CaseStatus,ChatterActivity,CollaborationGroup,CollaborationGroupMember,Community,ContentDocument,ContentVersion,ContractStatus,Dashboard,LeadStatus,NewsFeed,OpportunityStage,PartnerRole,ProcessInstance,ProcessInstanceStep,ProcessInstanceWorkitem,SolutionStatus,TaskPriority,TaskStatus,UserLicense");
			r.r("ReplicationMinFunction=MINDATE");
			zB.l(new lCR());
			// Maps operation names to their classes; for example, the SELECT entry resolves to
			// lIw, which builds the SOQL query.
			H.M("MELMETRO.SALESFORCEADOOPS.EXECUTEOPERATION", typeof(lIE));
			H.M("MELMETRO.SALESFORCEADOOPS.CREATESCHEMA", typeof(lIt));
			H.M("MELMETRO.SALESFORCEADOOPS.LISTCOLUMNS", typeof(lIH));
			H.M("MELMETRO.SALESFORCEADOOPS.TESTCONNECTION", typeof(lII));
			H.M("MELMETRO.SALESFORCEADOOPS.SELECT", typeof(lIw));
			H.M("MELMETRO.SALESFORCEADOOPS.ADD", typeof(lIf));
			H.M("MELMETRO.SALESFORCEADOOPS.UPDATE", typeof(lIC));
			H.M("MELMETRO.SALESFORCEADOOPS.GETDELETED", typeof(lIa));
			H.M("MELMETRO.SALESFORCEADOOPS.DELETE", typeof(lIS));
			H.M("MELMETRO.SALESFORCEADOOPS.LISTTABLES", typeof(lID));
			H.M("MELMETRO.SALESFORCEADOOPS.UPLOADATTACHMENT", typeof(lIz));
			H.M("MELMETRO.SALESFORCEADOOPS.CREATEREPORTSCHEMA", typeof(lIg));
			H.M("MELMETRO.SALESFORCEOPS.CLOSEHTTPCONNECTION", typeof(qBm));
			// Every function takes exactly one argument. CONVERTCURRENCY is the only one created
			// with useExpressionName false.
			II.H(new lCl("CONVERTCURRENCY", "double", 1, 1, false));
			II.H(new lCl("CALENDAR_MONTH", "int", 1, 1, true));
			II.H(new lCl("CALENDAR_QUARTER", "int", 1, 1, true));
			II.H(new lCl("CALENDAR_YEAR", "int", 1, 1, true));
			II.H(new lCl("DAY_IN_MONTH", "int", 1, 1, true));
			II.H(new lCl("DAY_IN_WEEK", "int", 1, 1, true));
			II.H(new lCl("DAY_IN_YEAR", "int", 1, 1, true));
			II.H(new lCl("DAY_ONLY", "int", 1, 1, true));
			II.H(new lCl("FISCAL_MONTH", "int", 1, 1, true));
			II.H(new lCl("FISCAL_QUARTER", "int", 1, 1, true));
			II.H(new lCl("FISCAL_YEAR", "int", 1, 1, true));
			II.H(new lCl("HOUR_IN_DAY", "int", 1, 1, true));
			II.H(new lCl("WEEK_IN_MONTH", "int", 1, 1, true));
			II.H(new lCl("WEEK_IN_YEAR", "int", 1, 1, true));
			II.H(new lCl("SUM", "double", 1, 1, true));
			II.H(new lCl("AVG", "double", 1, 1, true));
			II.H(new lCl("MIN", "double", 1, 1, true));
			II.H(new lCl("MINDATE", "datetime", 1, 1, true));
			II.H(new lCl("MAX", "double", 1, 1, true));
			II.H(new lCl("COUNT", "int", 1, 1, true));
			II.H(new lCl("COUNT_DISTINCT", "int", 1, 1, true));
		}
	}

	internal sealed class lCl : IC
	{
		public lCl(String name, String returnType, int minArgs, int maxArgs, bool useExpressionName)
			: base(name, returnType, minArgs, maxArgs)
		{
			this.useExpressionName = useExpressionName;
			functionName = name;
		}

		/// <summary>
		/// Returns the row's attribute rather than evaluating anything. With useExpressionName, the
		/// name comes from wg.H(expression). CONVERTCURRENCY uses a name reached through the
		/// expression's first Y entry. All other functions use expression.H. Each name is
		/// lowercased before the lookup.
		/// </summary>
		public override String Y(lxk row, lBn expression, string[] args, string[] names)
		{
			string attributeName;
			string value;
			if (useExpressionName)
			{
				attributeName = wg.H(expression).ToLower();
				value = row.GetAttr(attributeName);
			}
			else
			{
				if (functionName.Equals("CONVERTCURRENCY"))
				{
					value = row.GetAttr(((zp)expression.Y.p(0)).M.x.ToLower());
				}
				else
				{
					value = row.GetAttr(expression.H.ToLower());
				}
			}
			return value;
		}

		public override bool sP()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// True for every registered function except CONVERTCURRENCY.
		/// </summary>
		public override bool sN()
		{
			bool result = useExpressionName;
			return result;
		}

		private bool useExpressionName;
		private String functionName;
	}
}
