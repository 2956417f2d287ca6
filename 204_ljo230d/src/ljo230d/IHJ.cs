/*
 * Decides how query parts are handled for each table. When qR finds change tracking on, OFFSET,
 * ORDER BY and filters that IHl.P rejects make their checks return true but store an error in
 * unsupportedError. qE throws that error after the base run, and the first error stored is the one
 * kept. Without change tracking, RelationshipDefinitions, EntityDefinitions and
 * GlobalOptionSetDefinitions get their own results, and qv returns false for every CtE named
 * COUNT. The four pick-list tables in N also get an IHP with skipping switched on.
 */
using System;
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IHJ : IDP {
	public override Cmx qE(uCY statement)
	{
		Cmx result;
		bool failed = false;
		Cmx returned;
		// Holding the lock across base.qE and the error check keeps concurrent calls on this
		// instance from interleaving.
		lock (this)
		{
			result = base.qE(statement);
			failed = unsupportedError != null;
			if (failed)
			{
				throw unsupportedError;
			}
			returned = result;
		}
		return returned;
	}
	protected internal override Cmx qR(CoN table)
	{
		try
		{
			// An exception here leaves changeTracking unchanged, and planning carries on.
			this.changeTracking = IHl.P(this.bzc, table.x());
		}
		catch (Exception)
		{
		}
		Cmx result = base.qR(table);
		return result;
	}
	protected internal override bool qX(CQt node)
	{
		bool result;
		bool check = this.changeTracking;
		if (check)
		{
			// With change tracking, r handles the node and false is returned.
			this.r(node);
			result = false;
		}
		else
		{
			check = vE.pb(this.ebc.U(), "RelationshipDefinitions") || vE.pb(this.ebc.U(), "EntityDefinitions");
			if (check)
			{
				this.a(uCC.C);
				result = false;
			}
			else
			{
				result = base.qX(node);
			}
		}
		return result;
	}
	protected internal override bool qM(CQt node)
	{
		bool result;
		bool check = this.changeTracking;
		if (check)
		{
			check = this.unsupportedError == null;
			if (check)
			{
				// Only the first unsupported feature is stored, so a later ORDER BY does not
				// replace an OFFSET error.
				this.unsupportedError = IHv.P("500", "[{0}] capability is not supported with the change tracking feature.", new object[]{"OFFSET"});
			}
			result = true;
		}
		else
		{
			check = vE.pb(this.ebc.U(), "RelationshipDefinitions") || vE.pb(this.ebc.U(), "EntityDefinitions");
			if (check)
			{
				result = false;
			}
			else
			{
				result = base.qX(node);
			}
		}
		return result;
	}
	protected internal override bool qk(Cxt node)
	{
		bool result;
		bool check = this.changeTracking;
		if (check)
		{
			check = this.unsupportedError == null;
			if (check)
			{
				this.unsupportedError = IHv.P("500", "[{0}] capability is not supported with the change tracking feature.", new object[]{"ORDER BY"});
			}
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}
	protected internal override bool qv(CQx expression)
	{
		bool supported = base.qv(expression);
		if (expression is CtE && vE.pb(expression.L(), "COUNT"))
		{
			supported = false;
		}
		bool result;
		result = supported;
		return result;
	}
	protected internal override bool qq(CQt node)
	{
		bool result;
		bool check = this.changeTracking;
		if (check)
		{
			// Filters that IHl.P accepts pass. Any other filter stores the filter error unless one
			// is already stored, and true is returned in both cases.
			check = IHl.P(this.bzc, node, base.G.N()) || this.unsupportedError != null;
			if (!check)
			{
				this.unsupportedError = IHv.P("500", "The filters are not supported when change tracking is enabled.", new object[0]);
			}
			result = true;
		}
		else
		{
			check = vE.pb(this.ebc.U(), "GlobalOptionSetDefinitions");
			if (check)
			{
				result = false;
			}
			else
			{
				result = base.qq(node);
			}
		}
		return result;
	}
	protected internal override object Ck(Ctu criteria, Col column, string name)
	{
		string columnName = column.U();
		object result;
		// A TableName criterion on a pick-list table yields uoJ with au and 1, and everything else
		// yields Q and -1.
		if (vE.xx(IHJ.N, columnName, true) && vE.pb(name, "TableName"))
		{
			result = new uoJ(uoJ.lX.au, 1);
		}
		else
		{
			result = new uoJ(uoJ.lX.Q, -1);
		}
		return result;
	}
	protected internal override void bq()
	{
		// ebi is set before base.bq runs, so the base works with this IHP.
		this.ebi = new IHP();
		bool isPickList = vE.xx(IHJ.N, this.ebc.U(), true);
		if (isPickList)
		{
			((IHP) this.ebi).U(true);
		}
		base.bq();
	}
	private Fa unsupportedError = null;
	private bool changeTracking;
	private static string[] N = new string[]{"PickListAttributeMetadata", "PickListOptions", "MultiSelectPickListAttributeMetaData", "MultiSelectPickListOptions"};
    }
}
