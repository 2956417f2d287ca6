/*
 * Lists the tables the connection reports and emits one output row per table. Yq gets the array
 * from dhv.lS with all three arguments null. It copies each table's core properties and other:
 * values into this.q under fixed keys, then calls input.Fx once per table. A null array yields no
 * rows.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

namespace dno220A
{
	internal class GetTablesXmlInProcHelper : BMq, Wl
	{ 
		public string gS()
		{	
			return "";
		}
    
		public void Yq(UJv input)
		{
			this.A(input);

			ypq[] oSchemaList = null;
			// Any failure while listing tables is passed on to the caller.
			try
			{
				oSchemaList = dhv.lS(null, null, null);  
			}
			catch (Exception)
			{
				throw;
			}


			for (int oI = 0; oSchemaList != null && oI < oSchemaList.Length; oI++)
			{
				this.q.ne("catalogname", oSchemaList[oI].X());
				this.q.ne("schemaname", oSchemaList[oI].i());
				this.q.ne("tablename", oSchemaList[oI].K());
				this.q.ne("tabletype", oSchemaList[oI].h());
				this.q.ne("description", oSchemaList[oI].b());
				this.q.ne("ishidden", string.Concat(oSchemaList[oI].A()));
				this.q.ne("internalid", oSchemaList[oI].pm("other:internalid"));
				this.q.ne("scriptid", oSchemaList[oI].pm("other:scriptid"));
				// Written as "false" when ap.uW flags the stored value, so every row carries
				// iscustomtable.
				if (!(ap.uW(oSchemaList[oI].pm("other:iscustomtable"))))
				{
					this.q.ne("iscustomtable", oSchemaList[oI].pm("other:iscustomtable"));
				}
				else
				{
					this.q.ne("iscustomtable", "false");
				}
				this.q.ne("schemafile", oSchemaList[oI].pm("other:schemafile"));
				this.q.ne("namespaceuri", oSchemaList[oI].pm("other:namespaceuri"));
				this.q.ne("searchtype", oSchemaList[oI].pm("other:searchtype"));
				
				this.q.ne("searchname", oSchemaList[oI].pm("other:searchname"));
				this.q.ne("listname", oSchemaList[oI].pm("other:listname"));
				this.q.ne("subtype", oSchemaList[oI].pm("other:subtype"));
				this.q.ne("costingmethod", oSchemaList[oI].pm("other:costingmethod"));
        this.q.ne("joincolumnnames", oSchemaList[oI].pm("other:joincolumnnames"));
        this.q.ne("joincolumntypes", oSchemaList[oI].pm("other:joincolumntypes"));
        this.q.ne("joincriterianames", oSchemaList[oI].pm("other:joincriterianames"));
        this.q.ne("joincriteriatypes", oSchemaList[oI].pm("other:joincriteriatypes"));

				// The supportgetdeleted value is published under the key supportsgetdeleted, with
				// the same "false" default. GetDeleted reads the unrenamed value to decide whether
				// it can run.
				if (!(ap.uW(oSchemaList[oI].pm("supportgetdeleted"))))
				{
					this.q.ne("supportsgetdeleted", oSchemaList[oI].pm("supportgetdeleted"));
				}
				else
				{
					this.q.ne("supportsgetdeleted", "false");
				}

        // One Fx call per table, made after all of that table's keys are set.
        input.Fx();
			}
		}

    public GetTablesXmlInProcHelper ()
    {
    }

  }
}
