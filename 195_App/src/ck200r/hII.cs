/*
 * Builds and runs a normalization pipeline over one statement. The dialect's boolean queries
 * decide which rule codes are enabled. Each enabled code becomes an hIu rule object that shares
 * the same context and issues list. The rules are then applied in the order they were added, and
 * each one decides for itself through QQ whether it applies. Rules change the statement in place,
 * so later rules see the output of earlier ones. When hKh.E is on, the statement is printed to
 * standard output before the first rule and after each rule.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class hII
	{
		/// <summary>
		/// The issues list is stored by reference and handed to every rule built here, so
		/// exceptions that rules catch pile up in the caller's list.
		/// </summary>
		public hII(hVy dialect, htJ ctx, IList<Exception> issues)
		{
			this.dialect = dialect;
			this.issues = issues;
			this.context = ctx;
		}

		public void c(hDO statement)
		{
			// The rule list is built anew on each call, so every call runs each rule once.
			this.rules = new hab<hIu>();
			// Rule order follows the order of the checks in AddRulesFor. That order matters
			// because each rule sees the statement as the previous rule left it.
			this.AddRulesFor(this.dialect);
			// hKh.E is read again after each rule, so a change to it during a run takes effect at
			// the next rule.
			bool trace = hKh.E;
			if (trace)
			{
				global::System.Console.Out.WriteLine("***** Entering normalization *****");
				global::System.Console.Out.WriteLine(statement.ToString());
			}
			// The enumerator from hab.b() is disposed in the finally block even when a rule
			// throws. An exception that a rule does not catch itself propagates out of c and skips
			// the remaining rules.
			RJh<hIu> enumerator = this.rules.b();
			try
			{
				while (enumerator.MoveNext())
				{
					hIu current = enumerator.Current;
					current.QQ(statement);
					trace = hKh.E;
					if (trace)
					{
						// The trace line names each rule by the hDC code returned from O().
						global::System.Console.Out.WriteLine("*****After <" + current.O() + "> *****");
						global::System.Console.Out.WriteLine(statement.ToString());
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// The first four checks form an else-if chain, so at most one of codes 0 to 3 is added,
		/// with precedence x(), then k(), then O(), then n(). For example, if both k() and n() are
		/// true, only code 1 is added.
		/// </summary>
		private void AddRulesFor(hVy current)
		{
			bool enabled = current.x();
			if (enabled)
			{
				this.AddRule((hDC)0);
			}
			else
			{
				enabled = current.k();
				if (enabled)
				{
					this.AddRule((hDC)1);
				}
				else
				{
					enabled = current.O();
					if (enabled)
					{
						this.AddRule((hDC)2);
					}
					else
					{
						enabled = current.n();
						if (enabled)
						{
							this.AddRule((hDC)3);
						}
					}
				}
			}
			// From here on the checks are independent: every query that returns true adds its
			// rule, in the order written.
			enabled = current.EG();
			if (enabled)
			{
				this.AddRule((hDC)30);
			}
			enabled = current.EH();
			if (enabled)
			{
				this.AddRule((hDC)29);
			}
			enabled = current.Bk();
			if (enabled)
			{
				this.AddRule((hDC)12);
			}
			enabled = current.Ei();
			if (enabled)
			{
				this.AddRule((hDC)31);
			}
			enabled = current.Bi();
			if (enabled)
			{
				this.AddRule((hDC)13);
			}
			enabled = current.Bf();
			if (enabled)
			{
				this.AddRule((hDC)14);
			}
			enabled = current.EB();
			if (enabled)
			{
				this.AddRule((hDC)18);
			}
			enabled = current.EO();
			if (enabled)
			{
				this.AddRule((hDC)22);
			}
			enabled = current.ET();
			if (enabled)
			{
				this.AddRule((hDC)26);
			}
			enabled = current.Ek();
			if (enabled)
			{
				this.AddRule((hDC)27);
			}
			enabled = current.f();
			if (enabled)
			{
				this.AddRule((hDC)5);
			}
			enabled = current.Ew();
			if (enabled)
			{
				this.AddRule((hDC)24);
			}
			enabled = current.En();
			if (enabled)
			{
				this.AddRule((hDC)23);
			}
			enabled = current.i();
			if (enabled)
			{
				this.AddRule((hDC)4);
			}
			enabled = current.ET();
			if (enabled)
			{
				this.AddRule((hDC)26);
			}
			enabled = current.BP();
			if (enabled)
			{
				this.AddRule((hDC)16);
			}
			enabled = current.EE();
			if (enabled)
			{
				this.AddRule((hDC)19);
			}
			enabled = current.Ev();
			if (enabled)
			{
				this.AddRule((hDC)32);
			}
			enabled = current.EJ();
			if (enabled)
			{
				this.AddRule((hDC)20);
			}
			enabled = current.Bn();
			if (enabled)
			{
				this.AddRule((hDC)11);
			}
			enabled = current.EU();
			if (enabled)
			{
				this.AddRule((hDC)21);
			}
			enabled = current.s();
			if (enabled)
			{
				this.AddRule((hDC)6);
			}
			enabled = current.BO();
			if (enabled)
			{
				this.AddRule((hDC)7);
			}
			enabled = current.Bs();
			if (enabled)
			{
				this.AddRule((hDC)15);
			}
			enabled = current.BM();
			if (enabled)
			{
				this.AddRule((hDC)17);
			}
			enabled = current.Ex();
			if (enabled)
			{
				this.AddRule((hDC)28);
			}
			enabled = current.M();
			if (enabled)
			{
				this.AddRule((hDC)9);
			}
			enabled = current.Bx();
			if (enabled)
			{
				this.AddRule((hDC)10);
			}
			enabled = current.ER();
			if (enabled)
			{
				this.AddRule((hDC)25);
			}
			enabled = current.P();
			if (enabled)
			{
				this.AddRule((hDC)8);
			}
		}

		/// <summary>
		/// Maps a rule code to its concrete rule class. Codes 0 to 3 all map to hIK, which chooses
		/// its strategy from the code it receives, and code 32 also passes its code to the hug
		/// constructor. A code with no case adds nothing.
		/// </summary>
		private void AddRule(hDC rule)
		{
			hDC b = rule;
			switch (b)
			{
			case (hDC)0:
			case (hDC)1:
			case (hDC)2:
			case (hDC)3:
				this.rules.Add(new hIK(rule, this.context, this.issues));
				return;
			case (hDC)4:
				this.rules.Add(new hIJ(this.context, this.issues));
				return;
			case (hDC)5:
				this.rules.Add(new hIn(this.context, this.issues));
				return;
			case (hDC)6:
				this.rules.Add(new hIs(this.context, this.issues));
				return;
			case (hDC)7:
				this.rules.Add(new hIg(this.context, this.issues));
				return;
			case (hDC)8:
				this.rules.Add(new hIQ(this.context, this.issues));
				return;
			case (hDC)9:
				this.rules.Add(new hIw(this.context, this.issues));
				return;
			case (hDC)10:
				this.rules.Add(new hIb(this.context, this.issues));
				return;
			case (hDC)11:
				this.rules.Add(new hIE(this.context, this.issues));
				return;
			case (hDC)12:
				this.rules.Add(new hIL(this.context, this.issues));
				return;
			case (hDC)13:
				this.rules.Add(new hIy(this.context, this.issues));
				return;
			case (hDC)14:
				this.rules.Add(new hIz(this.context, this.issues));
				return;
			case (hDC)15:
				this.rules.Add(new huC(this.context, this.issues));
				return;
			case (hDC)16:
				this.rules.Add(new huh(this.context, this.issues));
				return;
			case (hDC)17:
				this.rules.Add(new huR(this.context, this.issues));
				return;
			case (hDC)18:
				this.rules.Add(new hup(this.context, this.issues));
				return;
			case (hDC)19:
				this.rules.Add(new hua(this.context, this.issues));
				return;
			case (hDC)20:
				this.rules.Add(new huf(this.context, this.issues));
				return;
			case (hDC)21:
				this.rules.Add(new huV(this.context, this.issues));
				return;
			case (hDC)22:
				this.rules.Add(new huD(this.context, this.issues));
				return;
			case (hDC)23:
				this.rules.Add(new huX(this.context, this.issues));
				return;
			case (hDC)24:
				this.rules.Add(new huO(this.context, this.issues));
				return;
			case (hDC)25:
				this.rules.Add(new hut(this.context, this.issues));
				return;
			case (hDC)26:
				this.rules.Add(new huI(this.context, this.issues));
				return;
			case (hDC)27:
				this.rules.Add(new huu(this.context, this.issues));
				return;
			case (hDC)28:
				this.rules.Add(new huK(this.context, this.issues));
				return;
			case (hDC)29:
				this.rules.Add(new huJ(this.context, this.issues));
				return;
			case (hDC)30:
				this.rules.Add(new hun(this.context, this.issues));
				return;
			case (hDC)31:
				this.rules.Add(new hus(this.context, this.issues));
				return;
			case (hDC)32:
				this.rules.Add(new hug(this.context, this.issues, rule));
				return;
			default:
				return;
			}
		}

		private readonly hVy dialect;

		private readonly IList<Exception> issues;

		private readonly htJ context;

		/// <summary>
		/// Reassigned at the start of every c call, so this initial empty list is never enumerated.
		/// </summary>
		private hab<hIu> rules = new hab<hIu>();
	}
}
