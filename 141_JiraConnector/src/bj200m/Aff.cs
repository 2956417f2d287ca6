/*
 * Prepares the Jira query reader for a selection and decides how the reader steps through results.
 * Ei stores the query in bgf before calling wa, because wa reads the statement from bgf to load
 * settings; wa then builds a new Afm in N. Ei returns Last when the statement has criteria EG
 * accepts, else Next.
 */
using System.Linq;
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
    internal class Aff : bj200m.AAB
    {
        public override void wa()
        {
            this.N = new bj200m.Afm();
            bj200m.gVW settings = this.yf.N(this.bge, null, null, this.bgf.l().F().j(), true, false);
            // HY receives true when either the other:IsSearch or the other:IsIssues setting is
            // true; a missing or unparsed value counts as false.
            bool isSearch = bj200m.tX.DG(settings.fr("other:IsSearch"), false);
            ((bj200m.Afm)(object)this.N).HY(isSearch || bj200m.tX.DG(settings.fr("other:IsIssues"), false));
        }
        protected internal override bool EG(bj200m.gWi criteria)
        {
            bool clientSide;
            try
            {
                // When HandleCriteriaClientSide is true, criteria are refused here; an mf thrown
                // while reading it is swallowed, so the base class decides.
                clientSide = bj200m.tX.DG(this.bge.yQ("HandleCriteriaClientSide"), false);
                bool notClientSide = !clientSide;
                if (!notClientSide)
                {
                    return false;
                }
            }
            catch (bj200m.mf)
            {
            }
            return base.EG(criteria);
        }
        public override bj200m.nR Ei(bj200m.gVm query)
        {
            this.bgf = query;
            bj200m.gWS statement = this.bgf.l().F();
            this.m = this.yf.c(this.bge, statement.j());
            // wa replaces N, so it must run before the N setters below or their values would be
            // lost.
            this.wa();
            this.N.g(this.yf.c(this.bge, statement.j()));
            this.N.k(this.bgf.l().b());
            this.N.x(statement.j());
            this.N.v(statement);
            bj200m.gfU criteria = statement.fK();
            bool useLast = criteria != null && this.EG(criteria);
            bj200m.nR result = useLast ? new bj200m.nQ(bj200m.gVj.Last) : new bj200m.nQ(bj200m.gVj.Next);
            return result;
        }
    }


}
