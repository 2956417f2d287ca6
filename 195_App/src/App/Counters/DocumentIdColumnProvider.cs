/*
 * Exposes one column whose name joins "Document" and "Id" with the PeriodsSeparator setting, e.g.
 * Document.Id for a "." separator. InitializeColumns must run first, because GetColumns and
 * GetSettings return null until it does.
 */
using System;

namespace App.Counters
{
    sealed class DocumentIdColumnProvider :
        ColumnProviderBase,
        IColumnSource
    {
        ConnectionSettings2 settings;
        ColumnDefinition[] columns;

        public void InitializeColumns(ConnectionSettings2 settings)
        {
            this.settings = settings;
            string psep = StringHelper.tQ(this.settings.hi("PeriodsSeparator"), ".");
            String documentIdColumnName = "Document" + psep + "Id";
            this.columns = new ColumnDefinition[] {
                new ColumnDefinition(documentIdColumnName, documentIdColumnName, 16, 255)
            };
        }

        public ConnectionSettings2 GetSettings()
        {
            return(this.settings);
        }

        public ColumnDefinition[] GetColumns()
        {
        	return(this.columns);
        }
    }
}
