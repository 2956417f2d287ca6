/*
 * Analyzes a two-part statement cast to UgN. IU rejects target lists of different sizes, then
 * builds a KeyColumnInfo marker on the first table and hands every node expanded from it to
 * base.r. dA later returns that same marker as its only column. Other overrides fall back to the
 * bottom command's table, return null or the given table, or push the statement's p() and l() into
 * the session.
 */
using System;
using cD;
using STR;
using cQU;
using cfv;
using cLZ;
using cLr;
using UCR;
using UHg;
using UHR;
using UIk;
namespace ConnectionProperties
{
	internal class UnionQueryAnalyzer : Uwc
	{
		private ColumnEntry markerColumn;
		internal UnionQueryAnalyzer(IBinder binder, IContextFactory factory, CommandContext context, UKz<IBinder> plan) : base(binder, factory, context, plan)
		{
		}
		protected override void IU(ColumnCollection<ColumnEntry> targets, ElementList<FilterBuilder> tables)
		{
			UgN statement = (UgN)(base.r());
			ColumnCollection<ColumnEntry> topTargets = statement.t().WL();
			ColumnCollection<ColumnEntry> bottomTargets = statement.V().WL();
			// The check runs only when both WL() lists exist; for example, a 3-item top against a
			// 2-item bottom throws.
			if (topTargets != null && bottomTargets != null && topTargets.i() != bottomTargets.i())
			{
				throw new Exception("Queries combined using a UNION operator must have an equal number of expressions in their target lists");
			}
			FilterBuilder table = tables.Kf(0);
			ColumnEntry marker = new KeyColumnInfo(table);
			// Stored so that dA returns this marker instead of creating its own.
			this.markerColumn = marker;
			IChildNode node = new Uwc.fO(0, marker.V(), table);
			ElementList<IElementNode> elements = this.X(node, null, null, false, tables);
			RowEnumerator<IElementNode> items = elements.e();
			try
			{
				while (items.MoveNext())
				{
					IElementNode element = items.get_Current();
					base.r(element, tables);
				}
			}
			finally
			{
				if (items != null)
				{
					((IDisposable)items).Dispose();
				}
			}
		}
		protected override FilterBuilder dd(CommandContext context)
		{
			FilterBuilder result;
			FilterBuilder table;
			// Uses the base table when there is one; otherwise it uses the bottom command's WI().
			if ((table = base.dd(context)) != null)
			{
				result = table;
			}
			else
			{
				result = ((UgN)context).V().WI();
			}
			return result;
		}
		protected override ColumnCollection<IParameterValue> dg(CommandContext context)
		{
			ColumnCollection<IParameterValue> result = null;
			return result;
		}
		protected override ColumnCollection<czj> dU(CommandContext context)
		{
			return ((UgN)context).WR();
		}
		protected override void IA(CommandContext context, ElementList<FilterBuilder> tables)
		{
		}
		protected override ColumnCollection<ColumnEntry> dA(CommandContext context)
		{
			ColumnCollection<ColumnEntry> result = new ColumnCollection<ColumnEntry>();
			// When dA runs before IU has set the marker, a KeyColumnInfo without a table is
			// created and kept for later calls.
			if (this.markerColumn == null)
			{
				this.markerColumn = new KeyColumnInfo();
			}
			result.Add(this.markerColumn);
			return result;
		}
		protected override FilterBuilder In(CommandContext context, FilterBuilder table)
		{
			FilterBuilder result = table;
			return result;
		}
		protected override void dT(ElementList<FilterBuilder> tables)
		{
		}
		protected override void IT(CommandContext context, IDocumentSession documentSession)
		{
			UgN statement = (UgN)context;
			documentSession.WP(((NativeCommand)statement).p());
			documentSession.Wd(statement.l());
		}
	}
}
