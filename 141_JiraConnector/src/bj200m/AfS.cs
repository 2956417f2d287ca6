/*
 * Registers, through K.R in wm, a list of column names for each of fourteen lowercase table names,
 * such as boardsprints with BoardId and epics with BoardId, Id and Key. Most of these names match,
 * apart from letter case, the placeholders in the path templates Afc builds for the same table and
 * the child-side columns AfW.sB links to parent tables.
 */
using System.Text;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Data.OleDb;
using System.Data.SqlClient;

using System.Diagnostics;
using Microsoft.VisualBasic.CompilerServices;
using CultureInfo = System.Globalization.CultureInfo;
using Encoding = System.Text.Encoding;
using Debug = System.Diagnostics.Debug;
using bj200m;
namespace bj200m
{
    internal class AfS : bj200m.AAn
    {
        public override void wm()
        {
            this.K.R("boardsprints", (new string[]
            {
				"BoardId"
			}));
            this.K.R("sprintissues", (new string[]
            {
				"SprintId"
			}));
            this.K.R("boardissues", (new string[]
            {
				"BoardId"
			}));
            // Each of the three project child tables registers both ProjectId and ProjectKey, in
            // step with Afc offering a path per project id and per project key for them.
            this.K.R("projectcomponents", (new string[]
            {
				"ProjectId",
				"ProjectKey"
			}));
            this.K.R("projectversions", (new string[]
            {
				"ProjectId",
				"ProjectKey"
			}));
            this.K.R("projectroles", (new string[]
            {
				"ProjectId",
				"ProjectKey"
			}));
            this.K.R("users", (new string[]
            {
				"GroupName"
			}));
            this.K.R("sprints", (new string[]
            {
				"Id"
			}));
            this.K.R("epics", (new string[]
            {
				"BoardId",
				"Id",
				"Key"
			}));
            this.K.R("issuelinktypes", (new string[]
            {
				"Id"
			}));
            this.K.R("securitylevels", (new string[]
            {
				"SecuritySchemeId"
			}));
            this.K.R("mypermissions", (new string[]
            {
				"permissions"
			}));
            this.K.R("issuecustomfieldoptions", (new string[]
            {
				"CustomFieldId"
			}));
            this.K.R("watchers", (new string[]
            {
				"IssueId"
			}));
        }
    }


}
