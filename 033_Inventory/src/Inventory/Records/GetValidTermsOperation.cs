/*
 * Lists the valid terms for a taxonomy column. DescribeListOperation supplies the list's fields,
 * and the first field whose name matches the requested column (ignoring case) gives the term
 * store, term set and anchor ids. GetTermsOperation then fetches the terms, and EmitTermIds copies
 * them to the output. Both nested calls collect into Rows through CollectRow, so Rows is cleared
 * before each one.
 */
using System;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Diagnostics;

namespace Inventory.Records
{
	internal class GetValidTermsOperation : ListOperationBase, IActivity, IListHost
	{
		public void Run(ActivityContext context)
		{
			
			this.Prepare(context);
			
			string columnName = context.gU("columnname");
			
			this.Rows.Clear();
			((ActivityRunner)context).kg(new DescribeListOperation(), this.Parameters, this);
			string termStoreId = "";
			string termSetId = "";
			string anchorId = "";
			for (int index = 0; index < this.Rows.x(); index++)
			{
				DataRow field = (DataRow) this.Rows.u(index);
	
				// The search stops at the first matching field, even if that field lacks some of
				// the ids.
				if (field.u("sps:name").ToLower().Equals(columnName.ToLower()))
				{
					if (!ListUtil.KX(field.u("sps:termstoreid")))
					{
						termStoreId = field.u("sps:termstoreid");
					}
					if (!ListUtil.KX(field.u("sps:termsetid")))
					{
						termSetId = field.u("sps:termsetid");
					}

					if (!ListUtil.KX(field.u("sps:anchorid")))
					{
						anchorId = field.u("sps:anchorid");
					}
					break;
				}
			}

			// Without both a term store id and a term set id, the column cannot be resolved, and
			// the error names it.
			if (termStoreId.Equals("") || termSetId.Equals(""))
			{
				throw ErrorFactory.t("SharePoint Exception",  "A taxonomy field with the name {0} could not be located.", new object[] { columnName });
			}
			
			this.Parameters.SR("termstoreid", termStoreId);
			this.Parameters.SR("termsetid", termSetId);
			
			if (anchorId.IndexOf("0000") == -1 && anchorId.IndexOf("0-0") == -1)
			{
				this.Parameters.SR("termid", anchorId);
			}
			
			// The context's localeid is passed on as lcid for the term lookup.
			this.Parameters.SR("lcid", context.gU("localeid"));

			this.Rows.Clear();
			((ActivityRunner)context).kg(new GetTermsOperation(), this.Parameters, this);
			this.EmitTermIds();

		}

		/// <summary>
		/// Copies each collected term into its own output row.
		/// </summary>
		public void EmitTermIds()
		{
			for (int index = 0; index < this.Rows.x(); index++)
			{
				DataRow term = (DataRow) this.Rows.u(index);
				if (ListUtil.KX(term.u("")))
				{continue;}
				
				DataRow output = ((IRowFactory) this.Context.Wk()).a();
				output.h(term.o());
				this.Context.WS();
			}
		}
		
		public string DescribeOperation()
		{
			string description = "";
			return description;
		}
		
		public void CollectRow(ParameterBag item)
		{
			DataRow row = ((IRowFactory) item).a();
			this.Rows.Add(row);
		}		
		
	}
}
