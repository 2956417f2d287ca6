/*
 * Adjusts query handling and describes parent links for the Jira tables. sr adds a
 * "_noCriteriaSpecified" = "true" entry to q for selection queries that carry no criteria, after
 * the base handling has run. sB maps a table name to triples of (column in this table, parent
 * table, parent column); the names it compares against, like "SprintIssues", are the PascalCase
 * forms of the lowercase keys used in AfS and Afc.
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
    internal class AfW : bj200m.AAR
    {
        public AfW(bj200m.SO a, bj200m.Wc d)
            : base(a, d)
        {
        }
        /// <summary>
        /// Only selection queries are handled here; for insertions, updates and deletes neither
        /// base.sr nor the flag below runs.
        /// </summary>
        public override void sr(bj200m.gVm query)
        {
            bool skip = !(query.l().b() == bj200m.gcX.Selection);
            if (!skip)
            {
                base.sr(query);
                // The flag is set only when fK() returns null, so a selection with any criteria
                // object leaves q unchanged beyond what base.sr did.
                skip = !(query.l().F().fK() == null);
                if (!skip)
                {
                    this.q.mT("_noCriteriaSpecified", "true");
                }
            }
        }
        /// <summary>
        /// Returns a fresh list on every call, empty for any table name none of the branches
        /// matches. The branches are exclusive, so a name gets at most one set of links.
        /// </summary>
        public override bj200m.geB<bj200m.AAR.Hv> sB(string tableName)
        {
            bj200m.geB<bj200m.AAR.Hv> result = new bj200m.geB<bj200m.AAR.Hv>();
            // ProjectVersions, ProjectComponents and ProjectRoles all link ProjectId and
            // ProjectKey to Projects; versions and components then add a self-link on Id, while
            // ProjectRoles stops at the two project links.
            bool notMatched = !bj200m.ULt.e(tableName, "ProjectVersions") && !bj200m.ULt.e(tableName, "ProjectComponents") && !bj200m.ULt.e(tableName, "ProjectRoles");
            if (!notMatched)
            {
                result.Add(new bj200m.AAR.Hv("ProjectId", "Projects", "Id"));
                result.Add(new bj200m.AAR.Hv("ProjectKey", "Projects", "Key"));
                notMatched = !bj200m.ULt.e(tableName, "ProjectVersions");
                if (!notMatched)
                {
                    result.Add(new bj200m.AAR.Hv("Id", "ProjectVersions", "Id"));
                }
                else
                {
                    notMatched = !bj200m.ULt.e(tableName, "ProjectComponents");
                    if (!notMatched)
                    {
                        result.Add(new bj200m.AAR.Hv("Id", "ProjectComponents", "Id"));
                    }
                }
            }
            else
            {
                notMatched = !bj200m.ULt.e(tableName, "BoardSprints") && !bj200m.ULt.e(tableName, "BoardIssues");
                if (!notMatched)
                {
                    result.Add(new bj200m.AAR.Hv("BoardId", "Boards", "Id"));
                }
                else
                {
                    notMatched = !bj200m.ULt.e(tableName, "Sprints");
                    if (!notMatched)
                    {
                        result.Add(new bj200m.AAR.Hv("Id", "BoardSprints", "Id"));
                    }
                    else
                    {
                        notMatched = !bj200m.ULt.e(tableName, "SprintIssues");
                        if (!notMatched)
                        {
                            // Example: "SprintIssues" yields two entries, SprintId to Sprints.Id
                            // and SprintId to SprintIssues.SprintId, while "Sprints" yields only
                            // Id to BoardSprints.Id.
                            result.Add(new bj200m.AAR.Hv("SprintId", "Sprints", "Id"));
                            result.Add(new bj200m.AAR.Hv("SprintId", "SprintIssues", "SprintId"));
                        }
                        else
                        {
                            notMatched = !bj200m.ULt.e(tableName, "Epics");
                            if (!notMatched)
                            {
                                result.Add(new bj200m.AAR.Hv("BoardId", "Boards", "Id"));
                                result.Add(new bj200m.AAR.Hv("Id", "Epics", "Id"));
                                result.Add(new bj200m.AAR.Hv("Key", "Epics", "Key"));
                            }
                            else
                            {
                                notMatched = !bj200m.ULt.e(tableName, "SecurityLevels");
                                if (!notMatched)
                                {
                                    // "SecurityLevels" yields SecuritySchemeId to
                                    // SecuritySchemes.Id plus a self-link on Id, the same pattern
                                    // "Epics" uses after its BoardId link.
                                    result.Add(new bj200m.AAR.Hv("SecuritySchemeId", "SecuritySchemes", "Id"));
                                    result.Add(new bj200m.AAR.Hv("Id", "SecurityLevels", "Id"));
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
