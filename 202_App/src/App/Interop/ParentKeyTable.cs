/*
 * Overrides the base checks CM, Cv, Cb, Co and Ct for tables that hang off a parent entity. CY
 * records the table name, reads the other:isParentKeyRequired flag that TableDiscovery writes into
 * table metadata, and records the Company setting before delegating; the other overrides consult
 * these three fields. When the flag is set, CM, Cv and Cb answer false outright. Co tags each
 * column comparison by whether its column is in the static parent-key list, and Co and Ct answer
 * false for the company table when a Company setting is present.
 */
using System;


namespace App.Interop
{
	class ParentKeyTable : tLO
	{
		private static DeleteItem parentKeyColumns;

		protected internal override Jkc CY(ExecutableCommand command)
		{
			this.tableName = command.R();
			try
			{
				// If the lookup throws, parentKeyRequired keeps its current value, which is false
				// on a new instance.
				IRequestInfo table = DataAccessHelper.n(this.bnv, this.tableName, true);
				this.parentKeyRequired = StringHelper.xL(table.tg("other:isParentKeyRequired"), false);
			}
			catch (System.Exception)
			{
				// Ignored, meaning we are using defaults and no meta data was downloaded.
			}
			// Handle company bases
			this.company = this.bnv.pr("Company");

			return base.CY(command);
		}
		protected internal override bool CM(Jzz node)
		{
			// A parent-key table answers false here, and in Cv and Cb, regardless of the node.
			return this.parentKeyRequired ? false : base.CM(node);
		}
		protected internal override bool Cv(LogicNode node)
		{
			return this.parentKeyRequired ? false : base.Cv(node);
		}
		protected internal override bool Cb(LogicNode node)
		{
			return this.parentKeyRequired ? false : base.Cb(node);
		}
		protected internal override bool Co(LogicNode node)
		{
			// For the company table with a Company setting present (Dt not holding), Co answers
			// false and no comparison gets marked.
			if (StringHelper.xA(this.tableName, "company") && !StringHelper.Dt(this.company))
			{
				return false;
			}
			this.MarkParentKeyFilters(node);
			return base.Co(node);
		}
		protected internal override bool Ct(ColumnEntry node)
		{
			// Only a CompositeQuery whose y() matches count, on the company table with a Company
			// setting present, is forced to false.
			return node is CompositeQuery && StringHelper.xA(node.y(), "count") && StringHelper.xA(this.tableName, "company") && !StringHelper.Dt(this.company) ? false : base.Ct(node);
		}

		private void MarkParentKeyFilters(LogicNode node)
		{
			// Walks both operands of binary nodes and the operand of negations; other node kinds
			// are left unmarked.
			if (node is BinaryNode)
			{
				BinaryNode binary = (BinaryNode)node;
				this.MarkParentKeyFilters(binary.P());
				this.MarkParentKeyFilters(binary.O());
			}
			else if (node is NegationNode)
			{
				NegationNode negation = (NegationNode)node;
				this.MarkParentKeyFilters(negation.S());
			}
			else if (node is ComparisonExpr)
			{
				ComparisonExpr comparison = (ComparisonExpr)node;
				// && binds before ||, so this matches either a kind 0xc comparison with an
				// ExpressionList operand, or any ComparisonNode.
				bool isMatch = comparison.a() == (NodeKind)0xc && comparison.R() is ExpressionList || node is ComparisonNode;
				if (isMatch && comparison.B() is ColumnItem)
				{
					// The table passed on comes from xT over the column's m() and tableName; the
					// two branches differ only in the khN given to P.
					if (!this.IsParentKeyColumn(StringHelper.xT(((ColumnItem)comparison.B()).m(), this.tableName), comparison.P()))
					{
						this.P(node, new khN((khN.YW)1, 0xc8));
					}
					else
					{
						this.P(node, new khN((khN.YW)3, -1));
					}
				}
			}
		}

		public bool IsParentKeyColumn(string table, string column)
		{
			// The table name is lowercased to match the keys. The stored lists start and end with
			// commas and the probe is wrapped the same way, so salesinvoicelines with documentId
			// sends ,documentId, to PI against ,id,documentid, with true.
			return ParentKeyTable.parentKeyColumns.ContainsKey(table.ToLower()) && StringHelper.PI((string)ParentKeyTable.parentKeyColumns.P(table.ToLower()), "," + column + ",", true);
		}

		static ParentKeyTable()
		{
			// Keys are lowercase table names; each value is a comma-delimited list of parent-key
			// columns with a leading and a trailing comma.
			ParentKeyTable.parentKeyColumns = new DeleteItem();
			// Setting up tables that require special parent/child filtering because they hang
			// off of header tables.
			ParentKeyTable.parentKeyColumns.d("attachments", ",parentid,");
			ParentKeyTable.parentKeyColumns.d("defaultdimensions", ",parentid,");
			ParentKeyTable.parentKeyColumns.d("dimensionlines", ",parentid,");
			ParentKeyTable.parentKeyColumns.d("generalledgerentryattachments", ",generalledgerentrynumber,");
			ParentKeyTable.parentKeyColumns.d("picture", ",resourceid,");
			ParentKeyTable.parentKeyColumns.d("purchaseinvoicelines", ",id,documentid,");
			ParentKeyTable.parentKeyColumns.d("salescreditmemolines", ",id,documentid,");
			ParentKeyTable.parentKeyColumns.d("salesinvoicelines", ",id,documentid,");
			ParentKeyTable.parentKeyColumns.d("salesorderlines", ",id,documentid,");
			ParentKeyTable.parentKeyColumns.d("salesquotelines", ",id,documentid,");
			ParentKeyTable.parentKeyColumns.d("timeregistrationentries", ",id,employeeid,");

			ParentKeyTable.parentKeyColumns.d("nativeinvoicingemailpreview", ",documentid,");
			ParentKeyTable.parentKeyColumns.d("nativeinvoicingpdfs", ",documentid,");
			ParentKeyTable.parentKeyColumns.d("purchaseorderlines", ",documentid,");
		}
		/// <summary>
		/// tableName, company and parentKeyRequired are set in CY and read by the other overrides.
		/// </summary>
		private string tableName = null;

		private string company = null;

		private bool parentKeyRequired = false;
	}

}
