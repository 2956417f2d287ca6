/*
 * Holds static registration data: a settings list in cis, a map g from upper-case operation names
 * to the handler types that run them, and the query functions handed to BC.L. The static
 * constructor fills all of it, and C# runs that constructor once before FBm is first used. K lists
 * aggregate function names and m holds one schema script name. y, G and J keep their initial
 * values here.
 */
using System;
using System.Data.Common;
using System.Xml.XPath;
using System.Management;

namespace rfo150q
{
    internal class FBm
    {
        public static bool y = false;
        public static bool G = true;
        public static string[] K = {
			"SUM",
			"COUNT",
			"AVG",
			"MIN",
			"MAX",
			"COUNT_DISTINCT"
		};
        public static string[] m = {
			"CreateReportSchema.RSB"
		};
        /// <summary>
        /// Keys are full operation names in upper case, and values are handler types, such as FBE
        /// for SELECT and FBC for UPDATE.
        /// </summary>
        public static FJn<string, System.Type> g = new FJn<string, System.Type>();
        public static FJn<string, System.Type> J = null;
        public static oq cis = new oq();

        static FBm()
        {
            // Each entry is added to cis as one name=value string. Comma-separated values such as
            // the PseudoColumns list stay in a single string.
            cis.U("IsJoinSupport=true");
            cis.U("IsBulkModeSupport=true");
            cis.U("UndocumentedProperties=AccessToken");
            cis.U("PseudoColumns=SOQL,ExternalIdColumn,Type,SFRealtionshipType");
            cis.U("UseOAuth=*");
            cis.U("XAuthProperties=User,Password");
            cis.U("UseOAuthForSchemaQuery=true");
            cis.U("ReplicationTimeCheckColumn=SystemModstamp,LastModifiedDate,CreatedDate,LoginTime");
            cis.U("ReplicationSupportDeleted=true");
            cis.U("ReplicationSkipGetDeleted=CaseStatus,ChatterActivity,CollaborationGroup,CollaborationGroupMember,Community,ContentDocument,ContentVersion,ContractStatus,Dashboard,LeadStatus,NewsFeed,OpportunityStage,PartnerRole,ProcessInstance,ProcessInstanceStep,ProcessInstanceWorkitem,SolutionStatus,TaskPriority,TaskStatus,UserLicense");
            // MINDATE, named here, is also registered as a function at the end of this
            // constructor.
            cis.U("ReplicationMinFunction=MINDATE");

            qJ.s(new FBn());
            // Thirteen operations are mapped; the last one uses a SALESFORCEOPS prefix rather than
            // SALESFORCEADOOPS.
            g.A("MELMETRO.SALESFORCEADOOPS.EXECUTEOPERATION", typeof(FBG));
            g.A("MELMETRO.SALESFORCEADOOPS.CREATESCHEMA", typeof(Foo));
            g.A("MELMETRO.SALESFORCEADOOPS.LISTCOLUMNS", typeof(FBX));
            g.A("MELMETRO.SALESFORCEADOOPS.TESTCONNECTION", typeof(FBD));
            g.A("MELMETRO.SALESFORCEADOOPS.SELECT", typeof(FBE));
            g.A("MELMETRO.SALESFORCEADOOPS.ADD", typeof(Fos));
            g.A("MELMETRO.SALESFORCEADOOPS.UPDATE", typeof(FBC));
            g.A("MELMETRO.SALESFORCEADOOPS.GETDELETED", typeof(FBF));
            g.A("MELMETRO.SALESFORCEADOOPS.DELETE", typeof(FoB));
            g.A("MELMETRO.SALESFORCEADOOPS.LISTTABLES", typeof(FBU));
            g.A("MELMETRO.SALESFORCEADOOPS.UPLOADATTACHMENT", typeof(FBK));
            g.A("MELMETRO.SALESFORCEADOOPS.CREATEREPORTSCHEMA", typeof(FoP));
            g.A("MELMETRO.SALESFORCEOPS.CLOSEHTTPCONNECTION", typeof(FzI));
            // CONVERTCURRENCY is the only function registered with useExpressionName false, so FBJ
            // resolves it from its first argument's name. The other 20 functions, date parts and
            // aggregates alike, are read by expression name. Every function takes exactly one
            // argument.
            BC.L(new FBJ("CONVERTCURRENCY", "double", 1, 1, false));
            BC.L(new FBJ("CALENDAR_MONTH", "int", 1, 1, true));
            BC.L(new FBJ("CALENDAR_QUARTER", "int", 1, 1, true));
            BC.L(new FBJ("CALENDAR_YEAR", "int", 1, 1, true));
            BC.L(new FBJ("DAY_IN_MONTH", "int", 1, 1, true));
            BC.L(new FBJ("DAY_IN_WEEK", "int", 1, 1, true));
            BC.L(new FBJ("DAY_IN_YEAR", "int", 1, 1, true));
            BC.L(new FBJ("DAY_ONLY", "int", 1, 1, true));
            BC.L(new FBJ("FISCAL_MONTH", "int", 1, 1, true));
            BC.L(new FBJ("FISCAL_QUARTER", "int", 1, 1, true));
            BC.L(new FBJ("FISCAL_YEAR", "int", 1, 1, true));
            BC.L(new FBJ("HOUR_IN_DAY", "int", 1, 1, true));
            BC.L(new FBJ("WEEK_IN_MONTH", "int", 1, 1, true));
            BC.L(new FBJ("WEEK_IN_YEAR", "int", 1, 1, true));
            // These aggregate entries cover every name in K, plus MINDATE.
            BC.L(new FBJ("SUM", "double", 1, 1, true));
            BC.L(new FBJ("AVG", "double", 1, 1, true));
            BC.L(new FBJ("MIN", "double", 1, 1, true));
            BC.L(new FBJ("MINDATE", "datetime", 1, 1, true));
            BC.L(new FBJ("MAX", "double", 1, 1, true));
            BC.L(new FBJ("COUNT", "int", 1, 1, true));
            BC.L(new FBJ("COUNT_DISTINCT", "int", 1, 1, true));
        }
    }
}
