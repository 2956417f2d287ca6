using System;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Security.Principal;
using CertificateSelector;

namespace CertificateSelector
{
    internal class ListColumns : vR
    {
        public void Execute(nYo context)
        {
            PowerShellConnection connection = ConnectionFactory.CreateConnection(context);
            try
            {
                connection.Open();
                String table = context.Ku("table");
                bool ok = table != null && table.Length > 0;
                if (!(ok != false))
                {
                    throw new ntR("The table must be provided.");
                }
                string location = context.Ku("scriptlocation");
                ok = location != null && location.Length > 0;
                if (!(ok != false))
                {
                    throw new ntR("The script location must be provided.");
                }
                location = nkM.y(connection, location);
                string file = nJA.m(location, String.Concat(table, ".ps1"));
                ok = nkM.e(connection, file);
                if (!(ok != false))
                {
                    throw new ntR("The table could not be found.");
                }
                string script = "(get-command $file).Parameters.Values | foreach-object{$pso = new-object Object;$pso | add-member -type NoteProperty -name Name -value $_.Name;$pso | add-member -type NoteProperty -name PropType -value $_.ParameterType.FullName;$pso}";
                nkE parameters = new nkE();
                parameters.s("${file}", file);
                nEB<object> results = connection.Execute(script, parameters);
                ok = results.d() > 0;
                if (!(ok != false))
                {
                    return;
                }
                bool all = ngx.q(context.Ku("all"));
                nEi<object> enumerator = results.k();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        object item = enumerator.Current;
                        string name = (string)nkM.j(item, "Name");
                        string type = (string)nkM.j(item, "PropType");
                        ok = ! (name == null);
                        if (!(ok != false))
                        {
                            continue;
                        }
                        ok = !(name.ToLower().Equals("_method")) ? true : all;
                        if (!(ok != false))
                        {
                            continue;
                        }
                        ok = ! (type == null);
                        if (!(ok != false))
                        {
                            type = "string";
                        }
                        type = type.ToLower();
                        ok = !(type.StartsWith("system."));
                        if (!(ok != false))
                        {
                            type = nFo.i(type, 7);
                        }
                        ok = !(type.EndsWith("switchparameter"));
                        if (!(ok != false))
                        {
                            type = "boolean";
                        }
                        else
                        {
                            ok = !(type.Equals("int")) && !(type.Equals("int32"));
                            if (!(ok != false))
                            {
                                type = "int";
                            }
                            else
                            {
                                ok = !(type.Equals("long")) && !(type.Equals("int64"));
                                if (!(ok != false))
                                {
                                    type = "long";
                                }
                            }
                        }
                        context.Yb("columnname", name);
                        context.Yb("datatype", type);
                        context.VN();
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
            finally
            {
                connection.Close();
            }
        }
        public string GetMetadata()
        {
            string metadata = "<rsb:info               desc='Returns a list of columns for a PowerShell script.'><ns prefix='powershellado'    name='http://www.ops-schema.example/ns?PowershelladoOps/v2/' /><input name='scriptlocation' desc='The folder where the script file exists.' required='true' /><input name='table'           desc='The name of the script.' required='true' /><input name='all'             desc='Determines whether to list all columns.' /><input name='protocol'        desc='The protocol used for the PowerShell connection.' def='none' /><input name='timeout'         desc='The timeout period for a single operation in seconds.' def='15' /><output name='*'              desc='The output varies depending on the script file.' /></rsb:info>";
            String result = metadata;
            return result;
        }
    }

}
