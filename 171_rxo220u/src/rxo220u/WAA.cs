/*
 * Stands for a defined name in a formula, holding its target expression and, optionally, the
 * definition text and scope text it came from. Evaluation, both visitor passes and PW all go
 * through Resolve. Resolve swaps the WWu.m placeholder for the parsed definition the first time it
 * is needed. A failed parse is reported through the context and stored as WWu.o, so later calls do
 * not parse again.
 */
using  rxo220u;

namespace  rxo220u  
{
	/// <summary>
	/// Represents a reference to a name defined in a worksheet.
	/// </summary>
	
	internal sealed class WAA : WWu
	{
		private string name;
		private WWu target;
		private string definition;
		private string scopeText;

		public WAA (string name, WWu target, WSl context)
			: base(context)
		{
			this.name = name;
			this.target = target;
			this.definition = null;
			this.scopeText = null;
			R = context;
		}

		/// <summary>
		/// The target may be the WWu.m placeholder, in which case Resolve later parses definition
		/// within scopeText.
		/// </summary>
		public WAA (string name, WWu target, WSl context, string definition, string scopeText)
			: base(context)
		{
			this.name = name;
			this.target = target;
			this.definition = definition;
			this.scopeText = scopeText;
			R = context;
		}

		protected internal override object WQ (int row, int column, int sheet, CalculationEnvironment tracker)
		{
			object result;
			// A null target evaluates to null rather than to an error value.
			if (target == null)
			{
				result = null;
			}
			else
			{
				result = Resolve().WQ(row, column, sheet, tracker);
			}

			return result;
		}

		public override string Ha (int row, int column, int sheet)
		{
			string result = name;
			return result;
		}

		public string j ()
		{
			string result = name;
			return result;
		}

		public WWu f ()
		{
			WWu result = Resolve();
			return result;
		}

		public void i (WWu value)
		{
			target = value;
		}

		public string K ()
		{
			string result = scopeText;
			return result;
		}

		public string O ()
		{
			string result = definition;
			return result;
		}

		public override WWu HN (int row, int column, int sheet)
		{
			WWu result = this;
			return result;
		}

		public override void tc (WSl.Di visitor)
		{
			if (target != null)
				Resolve().tc(visitor);
		}

		public override void tB (WSl.Di visitor)
		{
			if (target != null)
				Resolve().tB(visitor);
		}

		/// <summary>
		/// Returns the same instance rather than a copy, so every clone shares the lazily resolved
		/// target.
		/// </summary>
		public override object Clone ()
		{
			object result = this;
			return result;
		}

		public override void PW ()
		{
			if (target != null)
				Resolve().PW();
		}

		private WWu Resolve ()
		{
			// Only the WWu.m placeholder starts a parse; any other target, including WWu.o after a
			// failure, is returned as it is.
			if (target == WWu.m)
			{
				// The context's dvp flag is switched off while parsing and restored on both the
				// success path and the WJf path.
				bool previous = base.R.dvp;
				base.R.dvp = false;
				WWu parsed;
				try
				{
					parsed = base.R.w(definition, WSd.b(scopeText, 0));
					base.R.dvp = previous;
					if (parsed != WWu.o)
					{
						// A parsed WAB receives the context's p value before it becomes the
						// target.
						if (parsed is WAB)
							((WAB)parsed).i(base.R.p);
						target = parsed;
					}
					else
						throw new WJf(508, "Unable to parse the reference or formula defined by {" + name + "}.");
				}
				catch (WJf ex)
				{
					base.R.dvp = previous;
					base.R.X.Y().ss(ex.K(), ex.O());
					// Storing WWu.o makes every later call return the failure marker without
					// parsing again.
					target = WWu.o;
				}
			}

			return target;
		}
	}
}
