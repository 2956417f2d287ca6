using System;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Security.Principal;
using CertificateSelector;

 namespace CertificateSelector
{
    internal class ListTables : vR, iC
    {
        String resultType = "view";

        public void Execute(nYo context)
        {
            string location = context.Ku("scriptlocation");
            string tableType = context.Ku("tabletype");
            PowerShellConnection connection = ConnectionFactory.CreateConnection(context);
            nEB<object> files = null;
            bool ok;
            try
            {
                connection.Open();
                ok = ! (tableType == null);
                if (!(ok != false))
                {
                    tableType = "table";
                }
                ok = location != null && location.Length > 0;
                if (!(ok != false))
                {
                    throw new ntR("The script location must be provided.");
                }
                location = nkM.y(connection, location);
                nFR command = new nFR();
                command.JI("Get-ChildItem ");
                command.JI(nkM.n(location));
                command.JI(" -filter *.ps1");
                files = connection.Execute(command.ToString(), new nkE());
            }
            finally
            {
                connection.Close();
            }
            ok = files != null && files.d() > 0;
            if (!(ok != false))
            {
                return;
            }
            nMR rowFilter = context.VK();
            ((nMY)rowFilter).m(true);
            nEi<object> enumerator = files.k();
            try
            {
                while (enumerator.MoveNext())
                {
                    object item = enumerator.Current;
                    string name = (string)nkM.j(item, "Name");
                    resultType = "view";
                    ok = ListSplitter.tg(name);
                    if (!(ok != false))
                    {
                        try
                        {
                            name = ListSplitter.q(context, name);
                            rowFilter.LA("table", name);
                            rowFilter.LA("all", "true");
                            context.ON(new ListColumns(), rowFilter, this);
                            ok = !(tableType.ToLower().Equals(resultType));
                            if (!(ok != false))
                            {
                                context.Yb("tablename", name);
                                context.VN();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            finally
            {
                ok = enumerator == null;
                if (!(ok != false))
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }
        public string GetMetadata()
        {
            string metadata = "<rsb:info                       desc='Returns a list of PowerShell tables.'><ns prefix='powershellado'    name='http://www.ops-schema.example/ns?PowershelladoOps/v2/' /><input name='scriptlocation' desc='The location of the script files.' required='true' /><input name='protocol'        desc='The protocol used for PowerShell connection.' def='none' /><input name='tabletype'       desc='The table type used to filter the results.' def='Table' /><input name='timeout'         desc='The timeout period for a single operation in seconds.' def='15' /><output name='tablename'      desc='The name of the table as it will appear in ADO.NET.' /></rsb:info>";
            String result = metadata;
            return result;
        }
        public void ApplyRowFilter(nMR row)
        {
            string column = row.JV("columnname");
            bool notMethod = column == null || !"_method".ToLower().Equals(column.ToLower());
            if (!notMethod)
            {
                resultType = "table";
            }
        }
    }
}
