/*
 * Statement-level result stream. It keeps the command text, parameter set, statement kind and
 * context, and creates statement ("ST") and portal ("P") names on demand from H().W(). It
 * implements the NAL hooks: execution start and cancel checks ask the context, and Mw turns
 * completion tags or errors into pseudo columns. Output parameter values are read once from the
 * first row. After a successful run whose kind passes qG.V, Fs registers an NGM with the
 * connection's Sx().MU().
 */
using System;
using System.Text.RegularExpressions;

namespace fpp240k
{
	internal abstract class NAe : NAL, cr
	{
		/// <summary>
		/// Pairs an output value with its data type code; only the value is exposed.
		/// </summary>
		protected internal sealed class Jl
		{
			private int dataType;

			private object value;

			public Jl(object value, int dataType)
			{
				this.dataType = dataType;
				this.value = value;
			}

			public object O()
			{
				return this.value;
			}
		}

		private int statementKind;

		private string commandText;

		private eHH parameterSet;

		private NGy context;

		private string statementName;

		private string portalName;

		private bool rowRead;

		private ese<string, Jl> outputValues;

		private LpZ<eHp> outputParameters;

		protected internal NAe(string commandText, NBq connection, NGy context)
			: this(commandText, null, 0, connection, context)
		{
		}

		protected internal NAe(string commandText, eHH parameterSet, int statementKind, NBq connection, NGy context)
			: base(connection)
		{
			this.commandText = commandText;
			this.parameterSet = parameterSet;
			this.statementKind = statementKind;
			this.context = context;
		}

		/// <summary>
		/// Runs once, and only when output parameters are set. If no row has been read yet, it
		/// peeks the first row with ra, so that row stays queued. It then stores each converted
		/// cell under its lower-cased column name.
		/// </summary>
		private void LoadOutputValues()
		{
			if (this.outputParameters == null || this.outputValues != null)
			{
				return;
			}
			if (!this.rowRead)
			{
				this.ra();
			}
			this.outputValues = new ese<string, Jl>();
			eeA[] array = this.va();
			foreach (eeA column in array)
			{
				object value = this.sa(column.O(), column.n());
				this.outputValues.n(column.q().ToLower(), new Jl(value, column.n()));
			}
		}

		protected internal void Qe()
		{
			this.parameterSet = new eHH();
		}

		/// <summary>
		/// The name is created only when requested and connection.SC() is true; if W() returned 7,
		/// it would be "ST7". Once set, the name is kept until Fl(true) clears it.
		/// </summary>
		protected internal string K(bool create)
		{
			if (this.statementName == null && create && this.H().SC())
			{
				this.statementName = "ST" + this.H().W();
			}
			return this.statementName;
		}

		protected internal static string d(string name)
		{
			return name.Replace("\"", "\"\"");
		}

		/// <summary>
		/// The name is created only when requested and connection.Ov() is 0, for example "P7"; once
		/// set, it is kept.
		/// </summary>
		protected internal string B(bool create)
		{
			if (this.portalName == null && create && this.H().Ov() == 0)
			{
				this.portalName = "P" + this.H().W();
			}
			return this.portalName;
		}

		protected internal void p(string commandText)
		{
			this.commandText = commandText;
		}

		protected internal string Qs()
		{
			return this.commandText;
		}

		protected internal eHH Ql()
		{
			return this.parameterSet;
		}

		protected internal void u(int statementKind)
		{
			this.statementKind = statementKind;
		}

		protected internal int Qv()
		{
			return this.statementKind;
		}

		/// <summary>
		/// When no values are given, they are loaded from the current result.
		/// </summary>
		protected internal void C(LpZ<eHp> parameters, ese<string, Jl> values)
		{
			this.outputParameters = parameters;
			if (values == null)
			{
				this.LoadOutputValues();
			}
			else
			{
				this.outputValues = values;
			}
		}

		protected internal ese<string, Jl> QM()
		{
			return this.outputValues;
		}

		public override bool rQ()
		{
			return this.context.aj() == NGB.djq;
		}

		/// <summary>
		/// Both overrides set rowRead, so LoadOutputValues will not peek a row again.
		/// </summary>
		protected internal override bool ra()
		{
			this.rowRead = true;
			return base.ra();
		}

		public override bool vr()
		{
			this.rowRead = true;
			return base.vr();
		}

		protected internal override bool rD()
		{
			if (this.context != null)
			{
				return this.context.FG(base.H().Sx().MM());
			}
			return false;
		}

		protected internal override bool rb()
		{
			if (this.context != null)
			{
				return this.context.Qr();
			}
			return false;
		}

		protected internal override void Fv(long[] values)
		{
		}

		protected internal override int[] rt()
		{
			return null;
		}

		/// <summary>
		/// Works only when no metadata exists yet. The first column takes firstColumnName and the
		/// others are named "Tip1", "Tip2", and so on. All use type code 16 with a zero mask, and
		/// the metadata is pseudo so a real result replaces it.
		/// </summary>
		private void DefinePseudoColumns(string[] values, string tableName, string firstColumnName)
		{
			if (this.va() == null)
			{
				eNA[] array = new eNA[values.Length];
				short[] array2 = new short[values.Length];
				for (int i = 0; i < values.Length; i++)
				{
					string name = ((i != 0) ? ("Tip" + i) : firstColumnName);
					array[i] = new eNA(i, "", "", tableName, tableName, name, name, 16, 0, 100, 0, 0, false, false, false, false, false, false, false, "", "", null);
				}
				this.L(NAL.q(array, true), array2);
			}
		}

		/// <summary>
		/// For parts {"INSERT", "0", "5"} it returns 5. int.Parse runs whenever the last part
		/// contains a digit anywhere, so "12a" throws, and Mw's catch turns that into 0.
		/// </summary>
		private int ParseCount(string[] tagParts, int defaultValue)
		{
			if (tagParts.Length > 1)
			{
				string input = tagParts[tagParts.Length - 1];
				if (Regex.IsMatch(input, "\\d+"))
				{
					return int.Parse(tagParts[tagParts.Length - 1]);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Returns -1 for a real result set unless statusOnly is set. Otherwise a tag becomes
		/// pseudo columns plus its count, an error becomes one "Error" column, and neither yields
		/// empty pseudo metadata. Any exception gives 0.
		/// </summary>
		protected internal override int Mw(string[] tagParts, string error, bool statusOnly)
		{
			try
			{
				if (tagParts != null)
				{
					if (this.p() && !statusOnly)
					{
						return -1;
					}
					this.DefinePseudoColumns(tagParts, "pseudo", "Operation");
					return this.ParseCount(tagParts, 0);
				}
				if (error != null)
				{
					this.DefinePseudoColumns(new string[1] { error }, "pseudo", "Error");
					return 0;
				}
				if (this.va() == null)
				{
					this.L(NAL.q(new eNA[0], true), new short[0]);
				}
				return 0;
			}
			catch (Exception)
			{
			}
			return 0;
		}

		protected internal override int rU()
		{
			return -1;
		}

		/// <summary>
		/// Only a forced call hands the statement name to the connection and forgets it.
		/// </summary>
		protected internal override void Fl(bool force)
		{
			if (force)
			{
				this.H().L(this.statementName, this);
				this.statementName = null;
			}
		}

		public eHp[] hs()
		{
			if (this.outputParameters == null)
			{
				return new eHp[0];
			}
			return this.outputParameters.d();
		}

		/// <summary>
		/// Case-insensitive lookup. Returns null for a name that vG.nv accepts, before values are
		/// loaded, or when the name is absent.
		/// </summary>
		public object lc(string name, int type)
		{
			if (vG.nv(name))
			{
				return null;
			}
			if (this.outputValues == null)
			{
				return null;
			}
			name = name.ToLower();
			Jl entry = null;
			if (this.outputValues.ContainsKey(name))
			{
				entry = this.outputValues.I(name);
			}
			if (entry != null)
			{
				return entry.O();
			}
			return null;
		}

		public override bool he()
		{
			return true;
		}

		/// <summary>
		/// Type 13 uses the column's own type for cell 0; any other type converts cell 0 to that
		/// type.
		/// </summary>
		public object MF(int type)
		{
			if (type != 13)
			{
				return this.sa(0, type);
			}
			return this.MM(0);
		}

		protected internal override string rY()
		{
			return this.context.QY();
		}

		protected internal override string rF()
		{
			return this.context.Qa();
		}

		protected internal override int rr()
		{
			return this.context.QQ();
		}

		protected internal override HeH Pr(bool keep, bool direct)
		{
			return null;
		}

		protected internal override void rG()
		{
		}

		/// <summary>
		/// Statement kinds accepted by qG.V set keepStatus before execution, which makes Mw report
		/// tags even for real result sets.
		/// </summary>
		protected internal override void rw()
		{
			if (qG.V(this.statementKind))
			{
				this.S();
			}
		}

		protected internal override void Fs(bool succeeded)
		{
			if (succeeded && qG.V(this.statementKind))
			{
				ce sx = this.H().Sx();
				NGM value = new NGM(this, sx);
				sx.MU().E(value);
			}
		}
	}
}
