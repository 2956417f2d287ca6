/*
 * Queries tables whose rows must be reached through a parent entity. Execute installs an
 * EntityPathResolver, takes the select statement and the company table, and runs the inherited y.
 * The bv override then adds a Prefer max-page-size header and, for tables flagged
 * other:isParentKeyRequired, picks the href that iJ returns. That href is the parent-set path for
 * applyVendorEntries, none when the WHERE clause already covers every required column, a
 * single-parent path when the parent field is compared, and otherwise the all-parents path or an
 * error. wz adds a page size taken from CustomHeaders.
 */
namespace App.Interop
{
	class VendorPaymentsTable : thp, IBatchRequest
	{
		private IRequestInfo tableInfo;
		private string entityHref;
		private SelectStatement statement;
		public void Execute(IRequestContext context)
		{
			this.dhm = new EntityPathResolver();
			IQueryContext query = (IQueryContext)context.QD("query");
			this.statement = (SelectStatement)query.R();
			this.dgc = (ConnectionSettings)context.QD("connection");
			this.tableInfo = BusinessCentralProvider.GetCompanyTable(this.dgc, context, this.statement.AC());
			this.y(context, new BusinessCentralProvider());
		}

		protected internal override void bv(IRequestContext context)
		{
			// Needs tableInfo and statement, which Execute sets before calling y; the Prefer
			// header is added before the href is resolved.
			base.bv(context);
			this.AddPreferHeader();
			this.ResolveParentHref();
		}

		protected internal override int wz()
		{
			if (!StringHelper.Dt(this.dgc.pr("CustomHeaders")))
			{
				string headers = this.dgc.pr("CustomHeaders");
				// If Dt does not hold for the value from tab.R, it is stored as pageSize on i
				// before base.wz runs.
				string pageSize = tab.R(headers);
				if (!StringHelper.Dt(pageSize))
				{
					((BatchHelper)this).i.YN("pageSize", pageSize);
				}
			}
			return base.wz();
		}

		private void ResolveParentHref()
		{
			// Tables without the flag keep the base behaviour, and iJ returns null.
			if (!StringHelper.xL(tableInfo.tg(("other:isParentKeyRequired")), false))
			{
				return;
			}
			string requiredColumns = "";
			// ApplyVendorEntries is a deeper extension of VendorPaymentJournal and the default expandFromParentsHref in Entity_Map won't work for queries directly on ApplyVendorEntries.
			if (StringHelper.xA(this.statement.R(), "applyVendorEntries"))
			{
				dhm.bW("applyVendorEntries");
				dhm.bG("vendorPayments");
				dhm.bq(false);
				this.Y = "navigation_set";
				// TableDiscovery built this href from vendorPaymentJournals and vendorPayments;
				// the element map ties the vendorPayments id path to the name vendorPaymentId, the
				// column VendorEntriesTable synthesizes.
				this.entityHref = tableInfo.tg(("other:expandFromParentsHref"));
				((BatchHelper)this).i.YN("elementmap:path", "/json/value/vendorPayments/id");
				((BatchHelper)this).i.YN("elementmap:name", "vendorPaymentId");
				return;
			}
			BoolNode where = this.statement.Ah();
			if (where != null)
			{
				requiredColumns = StringHelper.xT(tableInfo.tg(("other:selectrequired")), "");
				string[] columns = StringHelper.PT(requiredColumns, true, ",");
				bool allSet = true;

				foreach (string column in columns)
				{
					// One uncompared required column is enough to fall through to the parent-based
					// hrefs.
					if (FindComparison(where, column) == null)
					{
						allSet = false;
						break;
					}
				}
				if (allSet)
				{
					// When every required column is compared, no navigation href is set and iJ
					// returns null.
					return;
				}

				string parentField = tableInfo.tg("other:parentRequiredFieldName");
				ComparisonExpr comparison;
				if (parentField != null && (comparison = FindComparison(where, parentField)) != null && comparison.a() == (NodeKind)1)
				{
					this.o = "Singleton";
					this.Y = "navigation_set";
					// e.g. a kind-1 comparison on DocumentId whose value is abc turns
					// U/salesInvoices({DocumentId})/salesInvoiceLines into
					// U/salesInvoices(abc)/salesInvoiceLines.
					this.entityHref = StringHelper.Xb(tableInfo.tg("other:expandFromParentHref"), "{" + parentField + "}", comparison.R().Ag().d((string)null));
					return;
				}
			}

			this.Y = "navigation_set";
			this.entityHref = tableInfo.tg("other:expandFromParentsHref");
			if (this.entityHref == null)
			{
				// With no WHERE clause requiredColumns is still empty here; dimensionsetlines,
				// which has no parent set, reaches this check unless all its select columns are
				// compared.
				throw ErrorDefaults.CreateException("500", "This Table can not be queried directly. The required columns '{0}' need to be set first.", new object[] { requiredColumns });
			}
		}

		private void AddPreferHeader()
		{
			// e.g. odata.maxpagesize=5000 when xT yields its fallback.
			string preference = "odata.maxpagesize=" + StringHelper.xT(dgc.pr("pagesize"), "5000");
			if (!StringHelper.Dt(dgc.pr("customheaders")))
			{
				// Only the first Prefer header is considered; once it is found no second Prefer is
				// added, even when its value already holds odata.maxpagesize.
				for (int index = 0; index < ((BatchHelper)this).i.vp("header:name"); index++)
				{
					if (StringHelper.xA(((BatchHelper)this).i.Yi("header:name", index), "Prefer"))
					{
						string value = ((BatchHelper)this).i.Yi("header:value", index);
						if (!StringHelper.PI(value, "odata.maxpagesize", true))
						{
							tNd builder = new tNd();
							if (!StringHelper.Dt(value))
							{
								builder.vN(value).vN(",");
							}
							// An existing value is kept and the page size appended, e.g.
							// odata.track-changes,odata.maxpagesize=5000.
							builder.vN(preference);
							((BatchHelper)this).i.pX("header:value", builder.ToString(), index);
						}
						return;
					}
				}
			}
			((BatchHelper)this).i.YN("header:name", "Prefer");
			((BatchHelper)this).i.YN("header:value", preference);
		}

		public override string iJ()
		{
			return this.entityHref;
		}


		/// <summary>
		/// Searches depth-first, left operand before right. Comparisons under a negation still
		/// count, and the first ColumnItem comparison matched by xA wins.
		/// </summary>
		private ComparisonExpr FindComparison(BoolNode node, string column)
		{
			// Checking that the field exits in the where clause
			if (node is BinaryNode)
			{
				ComparisonExpr found;
				if ((found = FindComparison((BoolNode)((BinaryNode)node).P(), column)) != null)
				{
					return found;
				}
				return FindComparison((BoolNode)((BinaryNode)node).O(), column);
			}
			else if (node is NegationNode)
			{
				return FindComparison((BoolNode)((NegationNode)node).S(), column);
			}
			else if (node is ComparisonExpr)
			{
				ComparisonExpr comparison = (ComparisonExpr)node;
				if (comparison.B() is ColumnItem && StringHelper.xA(comparison.P(), column))
				{
					return comparison;
				}
			}
			return null;
		}

		public string GetNullValue()
		{
			string r = "";
			return r;
		}
	}
}
