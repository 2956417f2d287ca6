/*
 * Gives each caller its own script context on one Engine shared by the whole process; the first
 * constructor to run creates the Engine under a lock. Variables, input and output items, errors
 * and warnings are applied to the context, and Execute runs an operation in it. GetResults returns
 * what the last Execute or ConfigureLogger stored, until ResetContext clears it.
 */
using dko150S;

namespace dko150S
{
	internal class ScriptRuntime : global::System.IDisposable
	{

		public static string ProductName = "EvdeFen Provider";

		internal static Ogl Engine = null;

		public ScriptRuntime()
		{
			EnsureEngine(".", null);
			scriptContext = Engine.s(new OBs(null), null, null);
		}

		public ScriptRuntime(string strLogFileDir, string strLogLevel)
			: this(strLogFileDir, strLogLevel, null)
		{
		}

		/// <summary>
		/// The log directory and level only take effect for the first instance in the process,
		/// since later ones reuse the existing Engine; the writer is still passed to Engine.h each
		/// time.
		/// </summary>
		public ScriptRuntime(string strLogFileDir, string strLogLevel, yR LogWriter)
		{
			EnsureEngine(strLogFileDir, strLogLevel);
			Engine.h(LogWriter);
			scriptContext = Engine.s(new OBs(null), null, null);
		}

		public void ResetContext()
		{
			scriptContext = Engine.s(new OBs(null), null, null);
			results = null;
		}

		public OvA GetContext()
		{
			return scriptContext;
		}

		public bool LoggerExists(string strLoggerName)
		{
			bool result;
			if (Engine.A() != null)
			{
				result = Engine.A().s(strLoggerName);
			}
			else
			{
				result = false;
			}
			return result;
		}

		public void ConfigureLogger(string loggername, Ogu log)
		{
			if (Engine.A() != null)
			{
				Ovi loggerSettings = ((OgW)log).W();
				results = Engine.A().g(loggername, loggerSettings);
			}
		}

		public void SetVariables(global::System.Collections.Hashtable hash)
		{
			Engine.t(scriptContext, hash);
		}

		public Ogu CreateInputItem()
		{
			return scriptContext.wf();
		}

		public Ogu CreateOutputItem()
		{
			return scriptContext.ww();
		}

		public void SetError(tK Error)
		{
			OgA engineContext = ((Ovl)scriptContext).K();
			engineContext.yA(new OBs(Error));
		}

		public void AddWarnings(tt[] Warnings)
		{
			OgA engineContext = ((Ovl)scriptContext).K();
			tt[] array = Warnings;
			foreach (tt warning in array)
			{
				engineContext.O.bed.Add(warning.Dv());
				engineContext.bjg[warning.Dv()] = new ONd(warning);
			}
		}

		public static string GetEngineInfo()
		{
			string result;
			if (Engine == null)
			{
				result = "";
			}
			else
			{
				result = Engine.R();
			}
			return result;
		}

		/// <summary>
		/// Copies the stored results into a new array; returns null when nothing has been stored
		/// since construction or the last ResetContext.
		/// </summary>
		public Ogu[] GetResults()
		{
			Ogu[] result;
			if (results == null)
			{
				result = null;
			}
			else
			{
				result = new Ogu[results.K()];
				for (int i = 0; i < results.K(); i++)
				{
					result[i] = (Ogu)results.c(i);
				}
			}
			return result;
		}

		/// <summary>
		/// An Ovu from the operation is logged and passed to the output. Other exceptions
		/// propagate, but the finally block still stores the collected results first.
		/// </summary>
		public void Execute(Ex Operation)
		{
			OgA engineContext = ((Ovl)scriptContext).K();
			OBs output = (OBs)engineContext.d();
			if (traceEnabled)
			{
				output.K(traceEnabled);
			}
			try
			{
				((Ovl)scriptContext).wG(Operation);
			}
			catch (Ovu ex)
			{
				LogError(Operation.ToString(), null, ex);
				output.V(engineContext, ex);
			}
			finally
			{
				results = output.y();
				output.x(engineContext);
			}
		}

		public void LogError(string CallerName, string strMessage, global::System.Exception e)
		{
			if (Engine != null && Engine.M() != null)
			{
				Engine.M().I(CallerName, strMessage, e);
			}
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// String literals are interned, so locking on "v2" shares one lock object with every lock
		/// taken on that literal. The null check inside the lock lets only one Engine be created.
		/// </summary>
		private void EnsureEngine(string strLogFileDir, string strLogLevel)
		{
			object obj;
			global::System.Threading.Monitor.Enter(obj = "v2");
			try
			{
				if (Engine == null)
				{
					Engine = new Ogl(strLogFileDir, strLogLevel);
				}
			}
			finally
			{
				global::System.Threading.Monitor.Exit(obj);
			}
		}

		internal OvA scriptContext = null;

		private Oms results = null;

		private bool traceEnabled = false;

		private static global::System.Collections.Hashtable cache = new global::System.Collections.Hashtable();

		public static string Platform = "net";

		public static bool DebugMode = false;

		public static bool Embedded = false;

		private static string cachedValue = null;
	}
}
