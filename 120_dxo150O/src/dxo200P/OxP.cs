using System;
namespace dxo200P
{
	/// <summary>
	/// Represents a column as the parser knows it.
	/// </summary>
	public abstract class OxP : OxU, OFc
	{
		/// <summary>
		/// Name and label are fixed by the constructor; only the client data can change afterwards.
		/// </summary>
		private readonly string name;
		private readonly string label;
		private OxN clientData;

		/// <summary>
		/// Compares this column with a string.
		/// </summary>
		public abstract bool Equals(string value);

		/// <summary>
		/// Creates a column with the given name and label.
		/// </summary>
		protected OxP(string name, string label)
		{
			this.name = name;
			this.label = label;
		}

		/// <summary>
		/// Gets the name of the column, or <c>null</c> if it is not set.
		/// </summary>
		public virtual string s()
		{
			string str = this.name;
			return str;
		}

		/// <summary>
		/// Gets the label of the column, or <c>null</c> if it is not set.
		/// </summary>
		public virtual string E()
		{
			string str = this.label;
			return str;
		}

		/// <summary>
		/// Gets the path of the table the column belongs to, or <c>null</c> if
		/// there is none.
		/// </summary>
		public virtual OGO GR()
		{
			OGO path = null;
			return path;
		}

		/// <summary>
		/// Gets the table part of the column's path, or <c>null</c> if the column
		/// has no path.
		/// </summary>
		public string C()
		{
			// A column with no path has no table part, so this gives null rather than failing.
			OGO tableAndSchemaPath = this.GR();
			string str;
			bool flag = tableAndSchemaPath == null;
			if (!flag)
			{
				str = tableAndSchemaPath.C();
			}
			else
			{
				str = null;
			}
			return str;
		}

		/// <summary>
		/// Gets the qualified name of the column: the table path, a dot, and the
		/// column name or, if there is no name, the column label.
		/// </summary>
		public string d()
		{
			// With path "t1" and name "c" this gives "t1.c"; with no path it gives just "c".
			RDM si = new RDM();
			OGO pth = this.GR();
			string toRet;
			bool flag = pth != null;
			if (flag)
			{
				si.lb(pth.L());
			}
			// The dot goes in only after some path text, so the result never starts with a dot.
			flag = si.C() > 0;
			if (flag)
			{
				si.lb(".");
			}
			// An empty name still counts as set and keeps the label out.
			flag = this.s() != null;
			if (flag)
			{
				si.lb(this.s());
			}
			else
			{
				flag = this.E() != null;
				if (flag)
				{
					si.lb(this.E());
				}
			}
			toRet = si.ToString();
			return toRet;
		}

		/// <summary>
		/// Gets the underlying node of this column, or returns <c>null</c> if it could
		/// not be determined.
		/// </summary>
		public virtual OxU GS()
		{
			OxU t = null;
			return t;
		}

		/// <summary>
		/// Gets a flag indicating if this column is a parameter marker and returns the result.
		/// </summary>
		public virtual bool GM()
		{
			bool param = false;
			return param;
		}

		/// <summary>
		/// Gets a flag which indicates a value can be assigned to this column and returns the result.
		/// </summary>
		public virtual bool Gv()
		{
			bool v = true;
			return v;
		}

		/// <summary>
		/// Gets the type of this column from its underlying node, or the unknown
		/// type if there is none.
		/// </summary>
		public virtual OGc u()
		{
			OxU t = this.GS();
			OGc toRet;
			bool flag = t != null;
			if (flag)
			{
				toRet = t.GO();
			}
			else
			{
				toRet = OGc.Q();
			}
			return toRet;
		}

		/// <summary>
		/// Gets the base column, or <c>null</c> if this column is not derived from another.
		/// </summary>
		public virtual OxU GF()
		{
			OxU baseColumn = null;
			return baseColumn;
		}

		/// <summary>
		/// Gets a flag which indicates if this column was derived from another, that is,
		/// if it has both a name and a label and they differ.
		/// </summary>
		/// <remarks>
		/// In select 1 as A, column A is derived
		/// from column 1.
		///</remarks>
		public virtual bool Gx()
		{
			bool result = false;
			// Both must be set, and the comparison is ordinal and case-sensitive. Name "1" with
			// label "A" is derived, "a" with "A" also counts as derived, and either one null never
			// does.
			bool flag = this.s() != null && this.E() != null;
			bool flag2;
			if (flag)
			{
				flag = !this.s().Equals(this.E());
				if (!flag)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			flag2 = result;
			return flag2;
		}

		/// <summary>
		/// Gets the client data attached to this column.
		/// </summary>
		public OxN m()
		{
			OxN ATNRef = this.clientData;
			return ATNRef;
		}

		/// <summary>
		/// Attaches client data to this column.
		/// </summary>
		public void Y(OxN ATNVal)
		{
			this.clientData = ATNVal;
		}

		/// <summary>
		/// Accepts a visitor, which is presumably interested in learning more about
		/// columns.
		/// </summary>
		public void aa(OFl checker)
		{
			// Overload resolution uses the static type OxP here, whatever the subclass.
			checker.ay(this);
		}

		/// <summary>
		/// Copies the client data of another column to this column.
		/// </summary>
		protected override void aU(OxU source)
		{
			// The cast throws InvalidCastException when source is not an OxP. Only the reference
			// is copied, so both columns then share one OxN.
			OxP rSource = (OxP)source;
			this.clientData = rSource.clientData;
		}
	}
}
