/*
 * Runs a report whose operation name comes from the context's operationname, after all query
 * filters have been added to Request. Rows arrive through AddRow into Records. WriteRows then
 * emits each row except TitleData rows, with its rowtype and numbered ColumnValue fields, plus an
 * id when the formatted column set reports "id" through rC.
 */
#region

using System;
using Microsoft.VisualBasic.CompilerServices;

#endregion

namespace QuickBooksAdapter
{
    internal class ReportOperation : QbRequestBase2, IRequestHandler, IReportSchemaHost
    {
        // Methods
        public void Process(RequestContext context)
        {
            // Unlike the select, update and delete handlers, no ValidateRequest step runs here.
            this.Initialize(context);
            this.ApplyQbXmlVersion(context);
            this.ExecuteReport(context);
        }

        public void ExecuteReport(RequestContext context)
        {
            var text = context.DZ("operationname");
            var builder = this.BuildQuery(context);
            builder.AddAllFilters(Query.K(), Request);
            Records.Clear();
            context.XQ(QbRequestBase2.Services.q(text), Request, this);
            var flag = ColumnFormatter.jo(context, Query.K().n()).rC("id");
            this.WriteRows(flag);
        }

        public void WriteRows(bool includeId)
        {
            var num = 0;
            while (num < Records.VX())
            {
                var row = (DataRow) Records.f(num);
                var text = row.h("rowtype");
                // TitleData rows are skipped but still advance num, so ids follow Records
                // positions. For example, with a title row at index 0, the next row gets id "2".
                if (!text.Equals("TitleData"))
                {
                    if (includeId)
                    {
                        Context.yw("id", (num + 1) + "");
                    }
                    Context.yw("rowtype", text);
                    for (var i = 0; i < row.i("column_value"); i++)
                    {
                        // Column values are numbered from 1: the value at position 1 becomes
                        // ColumnValue1, and so on up to row.i("column_value").
                        Context.yw("ColumnValue" + (i + 1), row.i("column_value", i + 1));
                    }
                    Context.FI();
                }
                num++;
            }
        }

        public string GetName()
        {
            var text = "";
            return text;
        }

        public void AddRow(IStringStore row)
        {
            var dataRow = ((RecordSource) row).l();
            Records.Add(dataRow);
        }
    }
}
