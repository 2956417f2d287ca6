/*
 * Lists the connection's tables page by page and writes one output row per table. Execute runs
 * ListTablesCommand repeatedly with this object as sink, so each page lands in pages through
 * AddRow. After each run, the lastevaluatedtablename of the page that pages.F returns is handed to
 * base.L.dE as tablestartname. The loop stops once JsonHelper.nP is true for that name.
 * WriteTables then walks all collected pages in order.
 */
using System;

namespace App.Errors
{
    internal class ReturnTablesOperation : BaseOperation, IOperation, IResultSink
    {
        public void Execute(IOperationContext context)
        {
            base.u(context);
            string text = "";
            this.pages.Clear();
            do
            {
                this.u(new ListTablesCommand(), base.L, this);
                // pages is cleared only before the loop, so this throws only when the first run
                // yields no page.
                if (this.pages.y() <= 0)
                {
                    throw ErrorFactory.j("ReturnTablesException", "No tables found. Please check your connection settings.", new object[0]);
                }
                text = ((IDataRow)this.pages.F()).xd("lastevaluatedtablename");
                base.L.dE("tablestartname", text);
            }
            while (!JsonHelper.nP(text));
            this.WriteTables(context);
        }
        public void WriteTables(IOperationContext context)
        {
            ILanguageService languageService = (ILanguageService)context.iM("language.service");
            IDataRow connection = languageService.ii("_connection");
            bool flag = JsonHelper.G(connection.xd("UseSimpleNames"), false);
            ObjectList usedNames = new ObjectList();
            for (int i = 0; i < this.pages.y(); i++)
            {
                IDataRow page = (IDataRow)this.pages.t(i);
                for (int j = 0; j < page.xf("tablenames"); j++)
                {
                    string text2 = page.dT("tablenames", j);
                    // With UseSimpleNames on, the display name goes through JsonHelper.nc; the
                    // internaltablename output always carries the raw name from the page.
                    if (flag)
                    {
                        text2 = JsonHelper.nc(text2);
                    }
                    // Uniqueness is case-insensitive because lower-cased names are recorded:
                    // tables Orders, orders and ORDERS display as Orders, orders2 and ORDERS3.
                    text2 = this.MakeUnique(usedNames, text2);
                    usedNames.Add(text2.ToLower());
                    context.Eb("tablename", text2);
                    context.Eb("internaltablename", page.dT("tablenames", j));
                    context.iE();
                }
            }
        }
        private string MakeUnique(ObjectList names, string name)
        {
            if (names.Contains(name.ToLower()))
            {
                // Counts up from 2 and appends the first suffix whose lower-cased form is not yet
                // used; a name that is free is returned unchanged.
                for (int i = 2; i > 0; i++)
                {
                    if (!names.Contains(name.ToLower() + i))
                    {
                        name = name + i;
                        break;
                    }
                }
            }
            return name;
        }
        public string GetDescription()
        {
            TextBuffer buffer = new TextBuffer();
            buffer.xP("<rsb:info                     desc='Executes a stored procedure.'>");
            buffer.xP("<input name='*'               desc='Inputs may vary for various operations.' />");
            buffer.xP("<output name='tablename'           desc='Displayed table name.' />");
            buffer.xP("<output name='internaltablename'   desc='Internal table name.' />");
            buffer.xP("<output name='basetemplate'        desc='Base template for the table.' />");
            buffer.xP("</rsb:info>");
            string result = buffer.ToString();
            return result;
        }
        public void AddRow(IDataRow recArgs)
        {
            this.pages.Add(recArgs);
        }
        private int pageIndex = -1;
        private ObjectList pages = new ObjectList();
    }
}
