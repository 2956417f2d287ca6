/*
 * Registers two system functions, COLLATIONNAME and SERVERPROPERTY, and evaluates expressions that
 * may call them. The static t() must run before l() or t(name) can find either function; it
 * registers each one both with FB and in a local table. A QQi instance rewrites casts to sysname
 * into casts to string, then s() evaluates the expression in a fresh context. Each QQB forwards
 * its call to a QQw executor: QQA returns a collation's name and QQX answers the EDITION property.
 */
using System;

namespace djo160V
{
	/// <summary>
	/// Statement処理.
	/// </summary>
	class QQi
	{
		private Uy expression;

		/// <summary>
		/// システム関数初期化
		/// </summary>
		/// <stage> Only for internal use. </stage>
		public static void t()
		{
			// Each function is declared with exactly one argument (minimum and maximum both 1).
			QQB collationName = new QQB("COLLATIONNAME", "string", 1, 1, Qji.t((short)128, QTT.m(38735446068L)), new QQA());
			FB.t(collationName);
			functions.u("COLLATIONNAME", collationName);
			QQB serverProperty = new QQB("SERVERPROPERTY", "string", 1, 1, Qji.t((short)200, QTT.m(38735446068L)), new QQX());
			FB.t(serverProperty);
			functions.u("SERVERPROPERTY", serverProperty);
		}
		public static bool l(string name)
		{
			bool exists = functions.ContainsKey(name);
			return exists;
		}
		public static QQB t(string name)
		{
			QQB function = functions.P(name);
			return function;
		}
		public QQi(Uy expression)
		{
			this.expression = expression;
			NormalizeCast(this.expression);
		}
		public object s()
		{
			try
			{
				// A new context is built on every evaluation, so no state carries between calls.
				gB context = new gB("TDS Remoting ODBC");
				FB scope = new FB(context);
				FV evaluator = FV.r(expression, scope, "", null);
				return evaluator.o(null);
			}
			catch (System.Exception ex)
			{
				throw new QTw(16, jOQ.u(ex));
			}
		}
		private static void NormalizeCast(Uy call)
		{
			string name = call.a;
			// Only the second child of a cast node is retyped, e.g. CAST(x AS sysname) becomes
			// CAST(x AS string); children of a cast are not searched further.
			if (name != null && jRw.P(name, "cast"))
			{
				sd target = (sd)call.U[1];
				if ("sysname".Equals(target.F, System.StringComparison.OrdinalIgnoreCase))
				{
					target.F = "string";
				}
			}
			else
			{
				foreach (object child in call.U)
				{
					if (child is Uy)
					{
						NormalizeCast((Uy)child);
					}
				}
			}
		}
		private static jXH<string, QQB> functions = new jXH<string, QQB>();
	}
	class QQB : Fw
	{
		private QQw executor = null;
		private string name = null;
		private Qji returnType = null;
		public QQB(string name, string type, int minArguments, int maxArguments, Qji returnType, QQw executor)
			: base(name, type, minArguments, maxArguments)
		{
			this.name = name;
			this.executor = executor;
			this.returnType = returnType;
		}
		public override string M(jwi context, Uy call, string[] arguments, string[] columns)
		{
			string result = executor.h(context, call, arguments, columns);
			return result;
		}
		public Qji e()
		{
			Qji type = returnType;
			return type;
		}
	}
	abstract class QQw
	{
		public abstract string h(jwi context, Uy call, string[] arguments, string[] columns);
	}
	sealed class QQA : QQw
	{
		public override string h(jwi context, Uy call, string[] arguments, string[] columns)
		{
			// With no arguments, or a collation name QTT.H cannot resolve, the result is null.
			if (call.U.Count > 0)
			{
				object argument = call.U[0];
				string collationName;
				if (argument is UV)
				{
					collationName = ((UV)argument).X.F;
				}
				else if (argument is sd)
				{
					collationName = ((sd)argument).F;
				}
				else
				{
					throw new jii("CollationNameExecutor", QTQ.bH);
				}
				Qjd collation = QTT.H(collationName);
				if (collation != null)
				{
					return collation.P();
				}
			}
			return null;
		}
	}
	sealed class QQX : QQw
	{
		public override string h(jwi context, Uy call, string[] arguments, string[] columns)
		{
			// Any argument list other than a single EDITION argument yields an empty string.
			if (arguments != null && arguments.Length == 1 && jRw.P(arguments[0], "EDITION"))
			{
				// The reported bitness follows the running process's pointer size: 4 bytes gives
				// 32-bit.
				if (System.IntPtr.Size == 4)
				{
					return "Developer Edition (32-bit)";
				}
				return "Developer Edition (64-bit)";
			}
			return "";
		}
	}
}
