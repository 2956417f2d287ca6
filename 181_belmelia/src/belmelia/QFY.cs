/*
 * Builds the request settings that link an existing source entity to an existing target entity
 * through a navigation property. Wf runs D and then h. h reads the source table's columns to find
 * its key type and the navigation column named by tonavigationproperty, then reads the target
 * table's columns for its key type into R. It writes the source and destination ids, the
 * navigation name, the OData version and an optional method into N, then passes N to context.IH.
 */
using System;


namespace belmelia
{
#pragma warning disable 1591
    internal class QFY : QFF, Yl, zY
    {
        public string WI()
        {
            return "";
        }

        public void Wf(QQU context)
        {
            D(context);

            h(context);
        }

        public void h(QQU context)
        {
            // Both dsu.qU checks must pass before any column lookup; if either fails, the
            // operation is refused with an error naming CreateAssociation.
            if (!dsu.qU(pY.v) || !dsu.qU(pY.Q))
                throw GT.k("CreateAssociation", "The provider does not allow the \"{0}\" operation.", "CreateAssociation");

            string fromTable = dsn.OO("fromtable");
            vvU[] columns = ez.n((SA)dsu, fromTable);
            string fromKeyType = "";
            string navigationTable = "";
            string navigationProperty = context.OO("tonavigationproperty");
            bool isCollection = false;

            // A single pass over the source columns: a column whose G() is true supplies the
            // source key type, and a navigation column whose internal name matches the requested
            // property supplies the target table and its collection flag; if several match, the
            // last one wins.
            for (int i = 0; i < columns.Length; i++)
            {
                if (columns[i].G())
                    fromKeyType = columns[i].dE("other:internaldatatype");
                else if (rH.DF(columns[i].dE("other:isnavigation"), false) && rH.Dm(columns[i].dE("other:internalcolumnname"), navigationProperty))
                {
                    navigationTable = columns[i].dE("other:navgationreftable");
                    isCollection = rH.DF(columns[i].dE("other:naviscollection"), false);
                }
            }

            if (rH.Le(dso))
                dso = N.BI("url");
            // With no matching navigation column there is no target entity set, so the request
            // cannot be built.
            if (rH.Le(navigationTable))
            {
                throw new OW("500", string.Concat("Unable to perform an association on [", navigationProperty, "]. Could not identify a matching EntitySet to reference the existing entity from."));
            }

            // With b true (its default) both paths come from G; otherwise the table name is
            // appended to dso, so "svc/" and "Orders" give "svc/Orders".
            string toEntitySet = (b) ? G(dso, navigationTable, context, I) : string.Concat(dso, navigationTable);
            string fromEntitySet = (b) ? G(dso, fromTable, context, I) : string.Concat(dso, fromTable);

            // The target key type goes into the field R. When the column lookup fails with exactly
            // the columns-not-found message for this table, R becomes Edm.String; any other OW is
            // rethrown. If no column has G() true, R keeps its earlier value.
            try
            {
                columns = ez.n((SA)dsu, navigationTable);
                for (int i = 0; i < columns.Length; i++)
                {
                    if (columns[i].G())
                    {
                        R = columns[i].dE("other:internaldatatype"); break;
                    }
                }
            }
            catch (OW ex)
            {
                if (rH.Dm(rH.sF(ex), GT.q("Unable to retrieve columns for table [{0}].", navigationTable)))
                    R = "Edm.String";
                else
                    throw;
            }

            // The convertdatetimetogmt setting is used when it is true; otherwise ConvertToGMT
            // decides.
            bool convertDateTime = (dsu.TC("convertdatetimetogmt", false)) ? dsu.TC("convertdatetimetogmt", false) : dsu.TC("ConvertToGMT", false);

            double version = e();
            // Commas become dots, so a culture that writes 4,01 still yields 4.01.
            N.gx("odataversion", e().ToString().Replace(',', '.'));
            r(N, ez.G(context, fromTable, I));
            // An explicit UrlId replaces the computed source id, which otherwise has the form
            // Orders(<formatted key>)/.
            if (!rH.Le(context.OO("UrlId")))
            {
                N.gx("sourceid", context.OO("UrlId"));
            }
            else
            {
                N.gx("sourceid", fromEntitySet + "(" + T(fromKeyType, context.OO("fromid"), version, "", convertDateTime, F(), X(), L(), "", true) + ")/");
            }
            N.gx("destinationentityset", navigationProperty);
            if (!rH.Le(context.OO("ToUrlId")))
            {
                N.gx("destinationid", context.OO("ToUrlId"));
            }
            else
            {
                N.gx("destinationid", toEntitySet + "(" + T(R, context.OO("toid"), version, "", convertDateTime, F(), X(), L(), "", true) + ")/");
            }
            // A method from the context is upper-cased; otherwise single-valued navigation uses
            // PUT and a collection leaves the method unset.
            if (!rH.Le(context.OO(string.Empty)))
                N.gx("method", context.OO(string.Empty).ToUpper());
            else if (!isCollection)
                N.gx("method", "PUT");

            var query = (Hzr)context.Ox("query");
            // When the query's c() is true, no output handler is passed, and success is reported
            // directly after the call.
            bool skipOutput = query != null && query.c() == true;
            context.IH(new QpN(), N, ((skipOutput) ? null : this));
            if (skipOutput)
            {
                context.gC("Success", "true");
                context.mW();
            }
        }

        public string T(string dataType, string value, double version, string enumType, bool convertToGmt, string dateFormat, string dateTimeFormat, string timeFormat, string prefix, bool quoteStrings)
        {
            return Qzl.F(dataType, value, version, enumType, convertToGmt, dateFormat, dateTimeFormat, timeFormat, prefix, quoteStrings);
        }

        public void Nf(QdM context)
        { dsn.mW(); }

        /// <summary>
        /// Passed to G and ez.G when entity-set paths and table info are resolved.
        /// </summary>
        protected internal bool I = false;

        protected internal bool b = true;
        protected internal string R = "";
    }
#pragma warning restore 1591
}
