/*
 * Runs work items through a sequence of steps and also holds several delegating wrappers. Each
 * work item (a Bum subclass) carries a kind, a connection, an optional owner, a lazily created
 * error list and a run state. Bil.CreateFlow chooses a BuF subclass from the item's kind.
 * BuF.Advance gets a context from the connection, then repeatedly asks the subclass's lu for the
 * next step and runs it, stopping when a step asks to wait; that step is kept so the next call
 * resumes it. Recorded errors end the sequence and are joined into text that Bil.hc throws. BiK
 * forwards calls to an inner gv with special routing for two procedure names, Bih forwards
 * settings to a tunnel object, and Bid forwards reads to a reader.
 */
using fpp220m;
using JH;
using JUo;
using K0B;
using lfV29;
using lib;
using Lom;
using OB;
using QD;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using Tk;

namespace fpp220m
{
	/// <summary>
	/// Base flow for one work item: keeps the item, the step waiting to be resumed, and the joined
	/// error text of the last run that had errors.
	/// </summary>
	internal abstract class BuF<TWork> : Bog where TWork : Bum
	{
		/// <summary>
		/// Fallback flow for unknown kinds; its lu always returns null, so no step is ever run.
		/// </summary>
		internal sealed class EmptyFlow : BuF<Bum>
		{
			internal EmptyFlow()
				: base((Bum)null)
			{
			}

			protected internal override Bhz<Bum> lu(Bhz<Bum> step)
			{
				Bhz<Bum> result = null;
				return result;
			}
		}

		/// <summary>
		/// Remains null until a run ends with errors, then holds every message, each followed by a
		/// newline.
		/// </summary>
		private string errorText = null;

		private TWork item;

		/// <summary>
		/// Step whose M() was true after it ran; Advance resumes it instead of asking lu for a
		/// first step, and ha reports whether one is waiting.
		/// </summary>
		private Bhz<TWork> pending = null;

		public bool ha()
		{
			bool result = pending != null;
			return result;
		}

		public string hJ()
		{
			string result = errorText;
			return result;
		}

		public BoK hV()
		{
			BoK result = item;
			return result;
		}

		protected internal BuF(TWork work)
		{
			item = work;
		}

		/// <summary>
		/// Starting entry: the item must first accept R(force), which moves it out of the
		/// Inconsistency state.
		/// </summary>
		public void lr(bool force)
		{
			Advance(true, force);
		}

		/// <summary>
		/// Continuing entry: skips R, so it proceeds only while the item is still in the
		/// Inconsistency state.
		/// </summary>
		public void hg()
		{
			Advance(false, false);
		}

		public void hK()
		{
			if (item.E() != null)
			{
				item.E().T(true);
			}
		}

		/// <summary>
		/// These two early returns happen before the try block, so the connection's H is not called
		/// for them; every exit inside the try, including the returns below, runs the finally
		/// block.
		/// </summary>
		private void Advance(bool start, bool force)
		{
			if (item.v())
			{
				return;
			}
			if (start && !item.R(force))
			{
				return;
			}
			bool cancelled = false;
			try
			{
				TormeNex context = item.C().Q(this);
				// Leaves when the item is no longer in the Inconsistency state and no step is
				// waiting; the finally block still reports to the connection.
				if (item.v() && !ha())
				{
					return;
				}
				// Clearing pending first means a step is resumed at most once unless it asks to
				// wait again.
				Bhz<TWork> step = ((pending != null) ? pending : NextStep(null));
				pending = null;
				while (step != null)
				{
					// Each step runs G with the item and context, then receives its own outcome
					// through s; only after both is M() checked.
					BTz outcome = step.G(item, context);
					step.s(outcome, context);
					if (step.M())
					{
						pending = step;
						return;
					}
					// NextStep yields null as soon as any error is recorded on the item, so a step
					// that adds an error ends the loop.
					step = NextStep(step);
				}
			}
			catch (Biv ex)
			{
				// The message is recorded and the connection's R is called with false.
				item.s(ex.Message);
				item.C().R(false);
			}
			catch (BiF ex)
			{
				// A BiF whose f() is false counts as cancellation: the finally block then neither
				// collects errors nor notifies the connection.
				cancelled = !ex.f();
			}
			catch (Exception ex)
			{
				string message = ex.Message;
				// Falls back to the full ToString text when the exception has no message.
				item.s(message ?? ex.ToString());
			}
			finally
			{
				if (!cancelled)
				{
					// For errors "a" and "b" the text becomes "a\nb\n"; with no error list the
					// previous text is left as it was.
					JhP<string> errors = item.W();
					if (errors != null)
					{
						errorText = "";
						foreach (string error in errors)
						{
							errorText = errorText + error + "\n";
						}
					}
					// The flag is true for a starting call, or when an error list exists and its
					// Jd() is above zero.
					item.C().H(this, start || (errors != null && errors.Jd() > 0));
				}
			}
		}

		protected internal virtual void I(TWork work)
		{
		}

		protected internal virtual BuF<TWork> B(Bhz<TWork> step, TWork work)
		{
			BuF<TWork> result = null;
			return result;
		}

		/// <summary>
		/// Passing null asks the subclass for the first step.
		/// </summary>
		private Bhz<TWork> NextStep(Bhz<TWork> step)
		{
			bool noErrors = item.W() == null;
			Bhz<TWork> next = (noErrors ? this.lu(step) : null);
			return next;
		}

		public override string ToString()
		{
			string text = base.ToString() + " <-> " + item.ToString();
			return text;
		}

		protected internal abstract Bhz<TWork> lu(Bhz<TWork> step);
	}

	/// <summary>
	/// Flow for Bue: with negotiate off it runs BTJ alone; with it on it runs BTX and then BTJ;
	/// after BTJ it ends.
	/// </summary>
	internal sealed class Bug : BuF<Bue>
	{
		private bool negotiate = false;

		protected internal override Bhz<Bue> lu(Bhz<Bue> step)
		{
			if (step == null)
			{
				if (!negotiate)
				{
					return new BTJ();
				}
				return new BTX();
			}
			if (!(step is BTX))
			{
				return null;
			}
			return new BTJ();
		}

		protected internal Bug(Bue work)
			: base(work)
		{
			// Read once here, so later changes on the item do not alter the step order.
			negotiate = work.A();
		}
	}

	/// <summary>
	/// Single-step flow: BTB first, nothing after.
	/// </summary>
	internal sealed class BuK : BuF<Buy>
	{
		protected internal override Bhz<Buy> lu(Bhz<Buy> step)
		{
			if (step == null)
			{
				return new BTB();
			}
			return null;
		}

		protected internal BuK(Buy work)
			: base(work)
		{
		}
	}

	/// <summary>
	/// Single-step flow running BelviLor.
	/// </summary>
	internal sealed class BuT : BuF<Buz>
	{
		protected internal override Bhz<Buz> lu(Bhz<Buz> step)
		{
			if (step == null)
			{
				return new BelviLor();
			}
			return null;
		}

		protected internal BuT(Buz work)
			: base(work)
		{
		}
	}

	/// <summary>
	/// Single-step flow running BTl, used for kinds 3 and 5.
	/// </summary>
	internal sealed class Bud : BuF<Buz>
	{
		protected internal override Bhz<Buz> lu(Bhz<Buz> step)
		{
			if (step == null)
			{
				return new BTl<Buz>();
			}
			return null;
		}

		protected internal Bud(Buz work)
			: base(work)
		{
		}
	}

	/// <summary>
	/// Repeats one query step: the first step comes from db() and is run again while its hP() stays
	/// true; for example hP true twice then false runs it three times.
	/// </summary>
	internal abstract class Buo : BuF<Biq>
	{
		private BTv queryStep = null;

		protected internal override Bhz<Biq> lu(Bhz<Biq> step)
		{
			if (step == null)
			{
				queryStep = db();
				return queryStep;
			}
			if (step == queryStep && queryStep.hP())
			{
				return queryStep;
			}
			return null;
		}

		protected internal abstract BTv db();

		protected internal Buo(Biq work)
			: base(work)
		{
		}
	}

	/// <summary>
	/// Query flow whose step is a plain BTv.
	/// </summary>
	internal sealed class Buw : Buo
	{
		protected internal override BTv db()
		{
			return new BTv();
		}

		protected internal Buw(Biq work)
			: base(work)
		{
		}
	}

	/// <summary>
	/// Single-step flow running BTK for kind 6.
	/// </summary>
	internal sealed class BuC : BuF<Biq>
	{
		protected internal override Bhz<Biq> lu(Bhz<Biq> step)
		{
			if (step == null)
			{
				return new BTK();
			}
			return null;
		}

		protected internal BuC(Biq work)
			: base(work)
		{
		}
	}

	/// <summary>
	/// Query flow whose step is BTh, which the return type shows is a BTv.
	/// </summary>
	internal sealed class Buu : Buo
	{
		protected internal override BTv db()
		{
			return new BTh();
		}

		protected internal Buu(Biq work)
			: base(work)
		{
		}
	}

	/// <summary>
	/// Single-step flow running BTd for kind 9 items.
	/// </summary>
	internal sealed class BuP : BuF<BiS>
	{
		public BuP(BiS work)
			: base(work)
		{
		}

		protected internal override Bhz<BiS> lu(Bhz<BiS> step)
		{
			if (step == null)
			{
				return new BTd();
			}
			return null;
		}

		public override string ToString()
		{
			string text = "Bulk flow";
			return text;
		}
	}

	/// <summary>
	/// Base work item: the connection, owner and kind are fixed at construction; errors and state
	/// change while a flow runs.
	/// </summary>
	internal abstract class Bum : BoK
	{
		/// <summary>
		/// The state starts at Inconsistency; v() is true for any other value, R moves to Running
		/// and hS returns to Inconsistency.
		/// </summary>
		private enum State
		{
			Inconsistency,
			Reserve,
			Running
		}

		private Big kind;

		private Boq owner;

		private Bdn connection;

		private bool isInitial;

		private JhP<string> errors;

		private Encoding encoding;

		private static int counter = 0;

		private State state = State.Inconsistency;

		private bool option;

		/// <summary>
		/// The static counter gives each item an id such as "wi0", then "wi1"; hy uses it only when
		/// there is no owner.
		/// </summary>
		private string id = "wi" + counter++;

		protected internal Bum(Big kind, bool isInitial, bool option, Bdn connection, Boq owner)
		{
			this.kind = kind;
			this.isInitial = isInitial;
			this.owner = owner;
			this.connection = connection;
			this.option = option;
		}

		public Big hw()
		{
			Big result = kind;
			return result;
		}

		public Bdn C()
		{
			Bdn result = connection;
			return result;
		}

		public Boq E()
		{
			Boq result = owner;
			return result;
		}

		public string hy()
		{
			string result = ((owner == null) ? id : owner.hq());
			return result;
		}

		public bool hr()
		{
			bool result = isInitial;
			return result;
		}

		public bool hN()
		{
			bool result = option;
			return result;
		}

		public string M()
		{
			string result = connection.EI();
			return result;
		}

		/// <summary>
		/// Built once from the connection's EI() name and cached; Encoding.GetEncoding throws for a
		/// name it does not know.
		/// </summary>
		public Encoding Q()
		{
			if (encoding == null)
			{
				encoding = Encoding.GetEncoding(connection.EI());
			}
			return encoding;
		}

		/// <summary>
		/// The list is created on the first message, so W() returning null means no error was ever
		/// recorded, which NextStep relies on.
		/// </summary>
		public void s(string message)
		{
			if (errors == null)
			{
				errors = new JhP<string>();
			}
			errors.Add(message);
		}

		public JhP<string> W()
		{
			JhP<string> result = errors;
			return result;
		}

		/// <summary>
		/// Default count is 0; Bur overrides it.
		/// </summary>
		public virtual int dx()
		{
			int result = 0;
			return result;
		}

		public virtual BoK hl()
		{
			BoK result = null;
			return result;
		}

		public bool v()
		{
			bool result = state != State.Inconsistency;
			return result;
		}

		public bool B()
		{
			bool result = state == State.Running;
			return result;
		}

		public void hS()
		{
			state = State.Inconsistency;
		}

		/// <summary>
		/// Returns false without changing anything when the item is not in the Inconsistency state;
		/// both branches of the choice give Running, so force does not alter the resulting state.
		/// isInitial is cleared on success.
		/// </summary>
		public bool R(bool force)
		{
			if (v())
			{
				return false;
			}
			state = ((!force) ? State.Running : State.Running);
			isInitial = false;
			return true;
		}
	}

	/// <summary>
	/// Kind 0 item: holds the negotiate flag, a process id and a key set through H and G, a list of
	/// string rows, and the authentication helpers created on first use.
	/// </summary>
	internal class Bue : Bum
	{
		private bool negotiate = false;

		private int processId = 0;

		private int secretKey = 0;

		private BCv scram;

		private BoS kerberos;

		private JhP<string[]> statusRows = new JhP<string[]>();

		public bool A()
		{
			bool result = negotiate;
			return result;
		}

		public JhP<string[]> C()
		{
			JhP<string[]> result = statusRows;
			return result;
		}

		public void H(int value)
		{
			processId = value;
		}

		public void G(int value)
		{
			secretKey = value;
		}

		public int R()
		{
			int result = processId;
			return result;
		}

		public int f()
		{
			int result = secretKey;
			return result;
		}

		/// <summary>
		/// Throws unless the offered set contains "SCRAM-SHA-256", then creates the helper with the
		/// connection's encoding name and returns its first message built from Ey(); T, E and D use
		/// that helper, so this must be called first.
		/// </summary>
		public byte[] C(HashSet<string> mechanisms)
		{
			if (!mechanisms.Contains("SCRAM-SHA-256"))
			{
				throw new Exception("Not supported authentication mechanisms");
			}
			scram = BCv.k("SCRAM-SHA-256", base.C().EI());
			byte[] result = scram.s(base.C().Ey());
			return result;
		}

		public byte[] T(byte[] challenge)
		{
			try
			{
				// Any failure while answering the challenge becomes one generic exception and the
				// original is dropped.
				byte[] result = scram.p(challenge, base.C().EJ());
				return result;
			}
			catch (Exception)
			{
				throw new Exception("Broken SASL messaging");
			}
		}

		public void E(byte[] data)
		{
			scram.I(data);
		}

		public string D()
		{
			string result = scram.di();
			return result;
		}

		/// <summary>
		/// The helper is created and configured from the connection's qz() on the first call only;
		/// later tokens reuse it.
		/// </summary>
		public byte[] k(byte[] token)
		{
			if (kerberos == null)
			{
				kerberos = BoS.G("kerberos5");
				ByS settings = base.C().qz();
				kerberos.Q(settings);
			}
			byte[] result = kerberos.ly(token);
			return result;
		}

		public Bue(Bdn connection, bool negotiate)
			: base((Big)0, false, true, connection, null)
		{
			this.negotiate = negotiate;
		}
	}

	/// <summary>
	/// Kind 1 item with no owner and option set.
	/// </summary>
	internal sealed class Buy : Bum
	{
		public Buy(Bdn connection)
			: base((Big)1, false, true, connection, null)
		{
		}
	}

	/// <summary>
	/// Bue that also carries two integers given at construction.
	/// </summary>
	internal sealed class Bua : Bue
	{
		private int firstValue;

		private int secondValue;

		public int C()
		{
			int result = firstValue;
			return result;
		}

		public int E()
		{
			int result = secondValue;
			return result;
		}

		public Bua(Bdn connection, int firstValue, int secondValue, bool negotiate)
			: base(connection, negotiate)
		{
			this.firstValue = firstValue;
			this.secondValue = secondValue;
		}
	}

	/// <summary>
	/// Named work item; a null primary or secondary string is stored as "".
	/// </summary>
	internal abstract class Bur : Bum
	{
		private string name;

		private int mode;

		private string primary;

		private string secondary;

		private int fetchSize;

		public string X()
		{
			string result = secondary;
			return result;
		}

		public string Y()
		{
			string result = primary;
			return result;
		}

		public string Q()
		{
			string result = name;
			return result;
		}

		public bool E()
		{
			bool result = mm.R(mode);
			return result;
		}

		public bool T()
		{
			bool result = mm.B(mode);
			return result;
		}

		/// <summary>
		/// Returns 1 when mm.R or mm.B accepts the mode, otherwise the stored fetch size; mode
		/// unmatched with fetch size 100 gives 100.
		/// </summary>
		public override int dx()
		{
			int result = ((E() || T()) ? 1 : fetchSize);
			return result;
		}

		public Bur(Big kind, bool isInitial, bool option, string name, Bdn connection, Boq owner, int mode, string primary, string secondary, int fetchSize)
			: base(kind, isInitial, option, connection, owner)
		{
			this.name = name;
			this.primary = ((primary == null) ? "" : primary);
			this.secondary = ((secondary == null) ? "" : secondary);
			this.mode = mode;
			this.fetchSize = fetchSize;
		}
	}

	/// <summary>
	/// Mode 0, empty secondary and fetch size 0 for every item of this type.
	/// </summary>
	internal class Buz : Bur
	{
		public Buz(Big kind, bool isInitial, bool option, string name, Bdn connection, Boq owner, string primary)
			: base(kind, isInitial, option, name, connection, owner, 0, primary, null, 0)
		{
		}
	}

	internal sealed class Biq : Bur
	{
		private Jau parameters;

		private Bum parent;

		public Jau M()
		{
			Jau result = parameters;
			return result;
		}

		public override BoK hl()
		{
			BoK result = parent;
			return result;
		}

		/// <summary>
		/// The fetch size is 0 when ve.gF(secondary) is true and the connection's yH() otherwise.
		/// </summary>
		public Biq(Big kind, bool isInitial, bool option, string name, Bdn connection, Boq owner, Jau parameters, int mode, Bum parent, string primary, string secondary)
			: base(kind, isInitial, option, name, connection, owner, mode, primary, secondary, ve.gF(secondary) ? 0 : connection.yH())
		{
			this.parameters = parameters;
			this.parent = parent;
		}
	}

	/// <summary>
	/// Kind 2 item with an empty name; the given text becomes the primary string.
	/// </summary>
	internal sealed class BiJ : Buz
	{
		public BiJ(string text, Bdn connection, Boq owner)
			: base((Big)2, false, true, "", connection, owner, text)
		{
		}
	}

	/// <summary>
	/// Kind 3 item whose primary string is "meta".
	/// </summary>
	internal sealed class BiX : Buz
	{
		public BiX(bool isInitial, string name, Bdn connection, Boq owner)
			: base((Big)3, isInitial, true, name, connection, owner, "meta")
		{
		}
	}

	/// <summary>
	/// Kind 9 item that reads from a source through one 65536-byte buffer.
	/// </summary>
	internal sealed class BiS : Buz
	{
		private static int BufferSize = 65536;

		private XrC source;

		private byte[] buffer;

		private bool partial;

		public bool n()
		{
			bool result = partial;
			return result;
		}

		/// <summary>
		/// A full read returns the shared buffer itself, so callers must finish with it before the
		/// next call; a short read of 1000 bytes returns a new 1000-byte array and sets partial,
		/// which then stays true; a count of zero or less returns null.
		/// </summary>
		public byte[] G()
		{
			int count = source.X(buffer);
			if (count > 0)
			{
				if (count != buffer.Length)
				{
					partial = true;
					byte[] array = new byte[count];
					Xno.G(buffer, 0, array, 0, count);
					return array;
				}
				return buffer;
			}
			return null;
		}

		public override string ToString()
		{
			string text = "Copy From ";
			return text;
		}

		public BiS(bool isInitial, bool option, string name, XrC source, Bdn connection, Boq owner)
			: base((Big)9, isInitial, option, name, connection, owner, "")
		{
			this.source = source;
			buffer = new byte[BufferSize];
			partial = false;
		}
	}

	/// <summary>
	/// Builds the flow for a work item, runs it, and offers static tracing, monitor and semaphore
	/// helpers.
	/// </summary>
	internal class Bil : Bov
	{
		private Bog flow = null;

		public static bool dmj = false;

		public static bool F = false;

		public static bool Q = false;

		/// <summary>
		/// Takes dmj's value when the type is initialised; later changes to dmj do not change it.
		/// </summary>
		private static bool consoleTrace = dmj;

		public static bool j = dmj;

		/// <summary>
		/// Formatting happens only when dmj is set or the connection accepts the level; U checks
		/// the level again, so with dmj set but the level refused, output goes to the console only
		/// if console tracing is on.
		/// </summary>
		internal static void v(int level, Bdn connection, string format, params object[] args)
		{
			if (dmj || connection.O(level))
			{
				U(level, connection, string.Format(format, args));
			}
		}

		internal static void U(int level, Bdn connection, string message)
		{
			if (consoleTrace)
			{
				string threadId = Thread.CurrentThread.ManagedThreadId.ToString();
				message = "[" + threadId + "]:" + message;
				Console.Out.WriteLine(message);
			}
			if (connection.O(level))
			{
				connection.L(message, level);
			}
		}

		public static Bov p(BoK work)
		{
			Bil result = new Bil(work);
			return result;
		}

		private Bil(BoK work)
		{
			flow = CreateFlow(work);
		}

		/// <summary>
		/// Kinds 3 and 5 share one flow; any other kind gets the empty flow. A kind that does not
		/// match the item's type makes the cast throw.
		/// </summary>
		private Bog CreateFlow(BoK work)
		{
			switch (work.hw())
			{
			case (Big)0:
				return new Bug((Bue)work);
			case (Big)1:
				return new BuK((Buy)work);
			case (Big)10:
				return new Buh((Bun)work);
			case (Big)2:
				return new BuT((BiJ)work);
			case (Big)3:
			case (Big)5:
				return new Bud((Buz)work);
			case (Big)4:
				return new Buw((Biq)work);
			case (Big)6:
				return new BuC((Biq)work);
			case (Big)7:
				return new Buu((Biq)work);
			case (Big)8:
				return new Bui((BiB)work);
			case (Big)9:
				return new BuP((BiS)work);
			default:
				return new BuF<Bum>.EmptyFlow();
			}
		}

		/// <summary>
		/// The caller must hold the lock, or Monitor.Wait throws; waits up to seconds * 1000
		/// milliseconds, so 5 gives 5000.
		/// </summary>
		public static void H(object lockObject, int seconds)
		{
			int timeout = seconds * 1000;
			Monitor.Wait(lockObject, timeout);
		}

		public static void C(object lockObject)
		{
			Monitor.Pulse(lockObject);
		}

		/// <summary>
		/// Waits at most 10 milliseconds and reports whether the semaphore was taken.
		/// </summary>
		public static bool G(Semaphore semaphore)
		{
			bool result = semaphore.WaitOne(10);
			return result;
		}

		public static void L(Semaphore semaphore)
		{
			semaphore.Release();
		}

		public Bog he()
		{
			Bog result = flow;
			return result;
		}

		/// <summary>
		/// Uses the continuing entry, so R is not called, then throws the joined error text if
		/// there is any.
		/// </summary>
		public void hc()
		{
			flow.hg();
			string text = flow.hJ();
			if (text != null)
			{
				throw new Exception(text);
			}
		}
	}

	/// <summary>
	/// Flag read by Advance: when f() is false the run is treated as cancelled.
	/// </summary>
	internal sealed class BiF : Exception
	{
		private bool handled;

		public bool f()
		{
			bool result = handled;
			return result;
		}

		public BiF(bool handled)
		{
			this.handled = handled;
		}
	}

	internal sealed class Biv : Exception
	{
		public static string j(string message)
		{
			// A null message is replaced by a fixed two-part text.
			string text = message ?? string.Format("{0} {1}", "Communication with server broken.", "Unrecognizable or wrong message.");
			string result = text;
			return result;
		}

		public Biv(string message)
			: base(j(message))
		{
		}
	}

	/// <summary>
	/// Wraps a gv: most calls go to it or to its iw() result cast to uK or gh, with two procedure
	/// names and a test setting handled separately.
	/// </summary>
	internal class BiK : gv, gh, uK
	{
		private gv inner;

		private bool azureAuth;

		private dg settings;

		private bool dummyResults;

		public bool ir()
		{
			bool result = inner.ir();
			return result;
		}

		public void bi(bool value)
		{
			inner.bi(value);
		}

		public void io()
		{
			inner.io();
		}

		public void it()
		{
			inner.it();
		}

		public void im()
		{
			inner.im();
		}

		public gv iw()
		{
			gv result = inner;
			return result;
		}

		public int iy()
		{
			int result = inner.iw().iy();
			return result;
		}

		public void bb(int value)
		{
			inner.bb(value);
		}

		public void bx(dr command)
		{
			inner.bx(command);
		}

		public void id()
		{
			inner.iw().id();
		}

		public Jyi[] iN()
		{
			Jyi[] result = inner.iN();
			return result;
		}

		public JaP[] iu(string catalog)
		{
			JaP[] result = inner.iu(catalog);
			return result;
		}

		public Jar[] c(string catalog, string schema, string table, string[] types)
		{
			Jar[] result = inner.c(catalog, schema, table, types);
			return result;
		}

		public JyP[] u(string catalog, string schema, string table)
		{
			JyP[] result = inner.u(catalog, schema, table);
			return result;
		}

		public Jaw[] Z(string catalog, string schema, string table)
		{
			Jaw[] result = inner.Z(catalog, schema, table);
			return result;
		}

		public Jaq[] e(string catalog, string schema, string table, int option)
		{
			Jaq[] result = inner.e(catalog, schema, table, option);
			return result;
		}

		public JaS[] iP(string catalog, string schema, string table)
		{
			JaS[] result = inner.iP(catalog, schema, table);
			return result;
		}

		public Jae[] ii(string catalog, string schema, string table)
		{
			Jae[] result = inner.ii(catalog, schema, table);
			return result;
		}

		/// <summary>
		/// The two names matched by IsOAuthProcedure go to a JKz built from the settings and inner;
		/// others go to inner.
		/// </summary>
		public Jay[] ib(string catalog, string schema, string procedure)
		{
			Jay[] array;
			if (IsOAuthProcedure(procedure))
			{
				array = new JKz(settings, inner).ib(catalog, schema, procedure);
			}
			else
			{
				array = inner.ib(catalog, schema, procedure);
			}
			Jay[] obj = array;
			return obj;
		}

		/// <summary>
		/// When inner has no iw() target, a dz is built from the settings instead.
		/// </summary>
		public dr iZ(Jaa statement)
		{
			dr result;
			if (inner.iw() == null)
			{
				result = new dz(settings, statement);
			}
			else
			{
				result = inner.iZ(statement);
			}
			return result;
		}

		public Jao bP(dr command)
		{
			Jao result;
			if (IsOAuthDescribe(command))
			{
				result = new JKz(settings, inner).bP(command);
			}
			else
			{
				result = inner.bP(command);
			}
			return result;
		}

		/// <summary>
		/// Checks run in order: the OAuth describe case first, then dummyResults, then inner.
		/// </summary>
		public Ke ix(dr command, Jau parameters, int option)
		{
			Ke ke;
			if (IsOAuthDescribe(command))
			{
				ke = new JKz(settings, inner).ix(command, parameters, option);
			}
			else if (dummyResults)
			{
				ke = XhP.D();
			}
			else
			{
				ke = inner.ix(command, parameters, option);
			}
			return ke;
		}

		private bool IsOAuthDescribe(dr command)
		{
			// A null statement gives false; the name comes from mB().G() for a prepared describe
			// and from L() for a plain describe.
			JCe jCe = command.qc().f();
			if (jCe != null && ((jCe.U() == Juz.DescribePreparedStatement && IsOAuthProcedure(jCe.mB().G())) || (jCe.U() == Juz.DescribeStatement && IsOAuthProcedure(jCe.L()))))
			{
				return true;
			}
			return false;
		}

		private bool IsOAuthProcedure(string name)
		{
			bool result = ve.kR(name, "GetAdminConsentURL") || ve.kR(name, "GetOAuthAuthorizationUrl");
			return result;
		}

		public Ke qb(string text)
		{
			Ke result = ((uK)inner.iw()).qb(text);
			return result;
		}

		public Ke qx(string text)
		{
			Ke result = ((uK)inner.iw()).qx(text);
			return result;
		}

		public void qF(string text)
		{
			((uK)inner.iw()).qF(text);
		}

		public void bq(JCe statement)
		{
			((gh)inner.iw()).bq(statement);
		}

		public void ic(JCe statement, Jau parameters)
		{
			((gh)inner.iw()).ic(statement, parameters);
		}

		public void bi()
		{
			((gh)inner.iw()).bi();
		}

		public int[] bb()
		{
			int[] result = ((gh)inner.iw()).bb();
			return result;
		}

		/// <summary>
		/// Any exception yields 0 instead of being thrown.
		/// </summary>
		public int bc(int index)
		{
			try
			{
				return ((gh)inner.iw()).bc(index);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns the caught exception as the result instead of throwing it.
		/// </summary>
		public Exception be(int index)
		{
			try
			{
				return ((gh)inner.iw()).be(index);
			}
			catch (Exception ex)
			{
				return ex;
			}
		}

		public void il()
		{
			Target().il();
		}

		public void iS()
		{
			Target().iS();
		}

		/// <summary>
		/// Any exception yields 0.
		/// </summary>
		public int bx()
		{
			try
			{
				return ((gh)inner.iw()).bx();
			}
			catch (Exception)
			{
				return 0;
			}
		}

		public void ih()
		{
			inner.ih();
		}

		/// <summary>
		/// With Azure authentication calls go to inner itself, otherwise to its iw() result.
		/// </summary>
		private gv Target()
		{
			return azureAuth ? inner : inner.iw();
		}

		/// <summary>
		/// The three names are matched against xN(""); when one matches and initiateoauth is unset
		/// or "OFF", it is set to "GETANDREFRESH" on the settings or on the object from Ft().
		/// dummyResults is true whenever the test setting exists.
		/// </summary>
		public BiK(dg settings, gv inner)
		{
			this.inner = inner;
			this.settings = settings;
			string text = settings.xN("");
			azureAuth = ve.kR(text, "AzureAD") || ve.kR(text, "AzurePassword") || ve.kR(text, "AzureMSI");
			if (azureAuth)
			{
				string text2 = settings.xN("initiateoauth");
				if (ve.gF(text2) || ve.kR("OFF", text2))
				{
					uF obj = ((settings is uF) ? ((uF)settings) : ((dh)settings).Ft());
					obj.iu("initiateoauth", "GETANDREFRESH");
				}
			}
			dummyResults = settings.xN("testmode_dummyresult") != null;
		}
	}

	/// <summary>
	/// Forwards settings to a tunnel that starts as a Bio for the host and port; E(true) replaces
	/// it with a BiC for the same host and port, and methods that test for BiC act only after that,
	/// while Fv acts only while it is still a Bio.
	/// </summary>
	internal class Bih
	{
		private BiT tunnel;

		private string host;

		private int port;

		public void j(dg b)
		{
			// Does nothing unless the settings are a dh; each option from id.Vj is passed to the
			// tunnel in order.
			if (!(b is dh settings))
			{
				return;
			}
			JhP<string> options = id.Vj(settings);
			foreach (string option in options)
			{
				tunnel.lZ(option);
			}
		}

		public void f()
		{
			tunnel.lZ("LogSSHPackets=true");
		}

		public void E(bool enable)
		{
			if (enable)
			{
				tunnel = new BiC();
				tunnel.Sr(host);
				tunnel.SN(port);
			}
		}

		public void D(string value)
		{
			if (tunnel is BiC biC)
			{
				biC.Y(value);
			}
		}

		public void L(int value)
		{
			if (tunnel is BiC biC)
			{
				biC.v(value);
			}
		}

		public void Q(string value)
		{
			if (tunnel is BiC biC)
			{
				biC.k(value);
			}
		}

		public void n(string value)
		{
			if (tunnel is BiC biC)
			{
				biC.n(value);
			}
		}

		public void A(string value)
		{
			if (tunnel is BiC biC)
			{
				biC.E(value);
			}
		}

		public string I(string value)
		{
			string result = tunnel.lZ(value);
			return result;
		}

		public void v(int value)
		{
			tunnel.Si(value);
		}

		public void A(int localPort, string remoteHost, string user, string password)
		{
			tunnel.be(localPort, remoteHost, user, password);
		}

		public void W(int localPort, string remoteHost, string user, string password)
		{
			if (tunnel is BiC biC)
			{
				biC.Q(localPort, remoteHost, user, password);
			}
		}

		public void s(string value)
		{
			if (tunnel is BiC biC)
			{
				biC.X(value);
			}
		}

		public void O(string value)
		{
			tunnel.Sb(value);
		}

		public void B(yn value)
		{
			tunnel.Sx(value);
		}

		public void X(string value)
		{
			tunnel.Sq(value);
		}

		public void Fj(BCS value)
		{
			tunnel.Sc(value);
		}

		public void FE(string value)
		{
			tunnel.Sg(value);
		}

		public void FD(string value)
		{
			tunnel.SK(value);
		}

		public void FL(int value)
		{
			tunnel.SJ(value);
		}

		public void FQ(string value)
		{
			tunnel.SV(value);
		}

		public void Fn(string value)
		{
			tunnel.Sa(value);
		}

		public void FA(int value)
		{
			tunnel.Sw(value);
		}

		public bool G()
		{
			bool result = tunnel.dF();
			return result;
		}

		public void FI(bool value)
		{
			tunnel.Sy(value);
		}

		public void O()
		{
			tunnel.dq();
		}

		public void M()
		{
			tunnel.dK();
		}

		public void Y()
		{
			tunnel.dJ();
		}

		public string j()
		{
			string result = tunnel.dw();
			return result;
		}

		public void Fv(Xd value)
		{
			if (tunnel is Bio bio)
			{
				bio.D(value);
			}
		}

		public void f(byte[] data, int offset, int count)
		{
			tunnel.Fr(data, offset, count);
		}

		public Bih(string host, int port)
		{
			this.host = host;
			this.port = port;
			tunnel = new Bio(host, port);
		}
	}

	/// <summary>
	/// Forwards stream calls to a reader.
	/// </summary>
	internal class Bid : BgJ
	{
		private BiP reader;

		public override void Sw()
		{
			reader.S();
		}

		public override void Sy()
		{
			reader.C();
		}

		public override void Nm(int value)
		{
			reader.C(value);
		}

		public override int Sr()
		{
			int result = reader.y();
			return result;
		}

		public override bool lZ()
		{
			// True whenever the reader's y() is above zero.
			bool result = reader.y() > 0;
			return result;
		}

		public override void Nu(int count)
		{
			// Reads count bytes into a new array that is then dropped; a count of 0 allocates an
			// empty array and a negative count throws.
			byte[] skipped = new byte[count];
			reader.R(skipped, count);
		}

		public override int FJ(byte[] buffer, int offset, int count)
		{
			int result = reader.r(buffer, offset, count);
			return result;
		}
	}
}
