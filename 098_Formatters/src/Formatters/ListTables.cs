/*
 * Lists the tables whose columns ListColumns builds from an extra properties request, saving one
 * row per table name.
 */
using System;
using System.Management;
using System.Web;

namespace Formatters
{
    internal class ListTables : OperationBase, ICommand
    {
		/// <summary>
		/// These must match the names ListColumns handles; a name added here without a branch there
		/// would get no columns.
		/// </summary>
		private static String[] TABLE_NAMES = {"Contacts", "ContactsInList", "Companies", "Deals"};

        public void Execute(ConnectionHandle rm)
        {
			int i = 0;
			while(i < TABLE_NAMES.Length)
			{
				rm.setValue("tablename", TABLE_NAMES[i]);
                rm.saveRow();
				i += 1;
			}
        }

		public string GetDescription()
		{
			LogBuilder sb = new LogBuilder();
            sb.Append("<rsb:info                     desc='Lists tables that we need to perform extra requests to get the columns for.'>");
            sb.Append("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            sb.Append("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            sb.Append("</rsb:info>");

			String xml = sb.ToString();

			return (xml);
		}
	}
}
