/*
 * Drives a context through a chain of steps: each subclass's vJ names the step that follows the
 * one just run, starting from null, and Run executes them until vJ returns null, a step asks to
 * suspend, or the context starts reporting errors through s(). A suspended step is kept and
 * resumed by the next run instead of restarting the chain. After every run that is not suppressed,
 * the context's errors are joined into the message text, a hard failure marks the object as
 * forcibly closed, and the outcome is reported to the object returned by context.n().
 */
using System;
using frp240r;

namespace frp240r {
	internal abstract class YJr<YJE>: OSX where YJE: YJS {
		/// <summary>
		/// Guards only the entry check in Run; the step chain itself runs outside this lock.
		/// </summary>
		private readonly object syncRoot = new object();
		/// <summary>
		/// Error text from the last run: the context's errors each followed by a newline, the
		/// ChannelAccessException text, or null after a busy channel.
		/// </summary>
		private string messages;
		private YJE context;
		/// <summary>
		/// Step that reported k() true and is resumed by the next Run; while it is set, Run may
		/// proceed even when context.L() is true.
		/// </summary>
		private ObM<YJE> pendingStep;
		/// <summary>
		/// Counts suspensions over the object's lifetime and is never reset.
		/// </summary>
		private int suspensions;
		/// <summary>
		/// Set after a hard failure; from then on every run stops at the availability check.
		/// </summary>
		private bool forcedClose;

		/// <summary>
		/// Returns the step that follows p0, with null asking for the first step; returning null
		/// ends the chain.
		/// </summary>
		protected internal abstract ObM<YJE> vJ(ObM<YJE> p0);

		protected internal YJr(YJE a) {
			this.context = a;
			this.suspensions = 0;
		}

		public void AC() {
			this.Run(true);
		}

		public void AT() {
			this.Run(false);
		}

		public void Ab() {
			if (this.context.P() != null) {
				this.context.P().f(true);
			}
		}

		/// <summary>
		/// With forced true the run goes ahead only if context.O() agrees, and the closing
		/// notification is always sent with true; otherwise that flag depends on whether errors
		/// were collected.
		/// </summary>
		private void Run(bool forced) {
			lock (this.syncRoot) {
				// When context.L() holds, only the resume of a pending step may run.
				if (this.context.L() && !this.Ao()) {
					return;
				}
				bool ready = forced ? this.context.O() : true;
				if (!ready) {
					return;
				}
			}

			bool suppressed = false;
			bool failed = false;
			try {
				try {
					Ydr state = this.context.n().B(this);
					// Same L() and pending-step rule as the entry check, and a forced close also
					// blocks the run; returning here still passes through the finally block, so
					// the outcome is reported.
					bool available = (!this.context.L() || this.Ao()) ? !this.forcedClose : false;
					if (!available) {
						this.context.q("Connection is not available.");
						return;
					}
					// A pending step is resumed once and cleared, so a further suspension must
					// store it again.
					ObM<YJE> step = this.pendingStep != null ? this.pendingStep : this.NextStep(null);
					this.pendingStep = null;
					while (step != null) {
						OFH result = step.R(this.context, state);
						step.O(result, state);
						// Returning on a suspension still runs the finally block, so errors
						// collected so far are reported.
						if (step.k()) {
							this.pendingStep = step;
							this.suspensions = this.suspensions + 1;
							return;
						}
						step = this.NextStep(step);
					}
				}
				catch (CommunicationBrokenException eTE) {
					this.context.q(eTE.Message);
					failed = true;
				}
				catch (ChannelAccessException eTr) {
					// Whether this case counts as suppressed comes from the exception's own f()
					// result.
					suppressed = !eTr.f();
					this.messages = eTr.I();
				}
				catch (ChannelBusyException yTA) {
					suppressed = true;
					this.messages = null;
					string str = string.Concat("Connection validation suppressed to not block active communication channel: ", yTA.h());
					YTc.n(4, this.context.n(), str);
					if (YTc.G) {
						System.Console.Out.WriteLine(str);
					}
				}
				catch (Exception e) {
					string message = e.Message;
					this.context.q(message != null ? message : e.ToString());
					failed = true;
				}
			}
			finally {
				// A suppressed run keeps whatever the catch block put in messages and sends no
				// notification.
				if (!suppressed) {
					JMJ<string> errors = this.context.s();
					if (errors != null) {
						this.messages = "";
						OHz<string> enumerator = errors.B();
						try {
							while (enumerator.MoveNext()) {
								string error = enumerator.get_Current();
								// Errors a and b give the text a, newline, b, newline.
								this.messages = string.Concat(this.messages, error, "\n");
							}
						}
						finally {
							if (enumerator != null) {
								((IDisposable) enumerator).Dispose();
							}
						}
					}
					if (failed) {
						this.forcedClose = true;
						YTc.n(2, this.context.n(), string.Concat("Connection will be forcibly closed because of error: ", this.messages));
						this.context.n().E(false);
					}
					OGV oGV = this.context.n();
					YJr<YJE> vR = this;
					// Forced runs always notify with true; unforced ones only when the error list
					// exists and has entries.
					bool notify = forced ? true : errors != null ? errors.Ty() > 0 : false;
					oGV.s(vR, notify);
				}
			}
		}

		protected internal virtual void q(YJE a) {
		}

		protected internal virtual YJr<YJE> f(ObM<YJE> a, YJE c) {
			return null;
		}

		public bool Ao() {
			return this.pendingStep != null;
		}

		public int AS() {
			return this.suspensions;
		}

		public string Am() {
			return this.messages;
		}

		public OSi AU() {
			OSi toReturn = (OSi) this.context;
			return toReturn;
		}

		private ObM<YJE> NextStep(ObM<YJE> current) {
			// Once the context reports an error list the chain stops, even if vJ would supply
			// another step.
			return this.context.s() == null ? this.vJ(current) : null;
		}

		public override string ToString() {
			string str = base.ToString() + " <-> " + this.context.ToString();
			return str;
		}

		internal sealed class eX: YJr<YJS> {
			/// <summary>
			/// Built with a null context and a chain that yields no step.
			/// </summary>
			internal eX(): base(null) {
			}

			protected internal override ObM<YJS> vJ(ObM<YJS> a) {
				return null;
			}
		}
	}

	internal sealed class YJA: YJr<YJz> {
		private bool extendedCheck;

		protected internal YJA(YJz a) : base(a) {
			this.extendedCheck = a.d();
		}

		/// <summary>
		/// With the extended check the chain is ObE then Obr; otherwise Obr alone; any other
		/// previous step ends it.
		/// </summary>
		protected internal override ObM<YJz> vJ(ObM<YJz> a) {
			if (a == null) {
				ObM<YJz> first;
				if (!this.extendedCheck) {
					first = new Obr();
				}
				else {
					first = new ObE();
				}
				return first;
			}
			if (a is ObE) {
				return new Obr();
			}
			return null;
		}
	}

	internal sealed class YJX: YJr<YTd> {
		protected internal YJX(YTd a) : base(a) {
		}

		protected internal override ObM<YTd> vJ(ObM<YTd> a) {
			return a == null ? new ObA(): null;
		}
	}

	internal sealed class YJq: YJr<YTY> {
		protected internal YJq(YTY a) : base(a) {
		}

		protected internal override ObM<YTY> vJ(ObM<YTY> a) {
			return a == null ? new ObP(): null;
		}
	}

	internal sealed class YJN: YJr<YTY> {
		protected internal YJN(YTY a) : base(a) {
		}

		protected internal override ObM<YTY> vJ(ObM<YTY> a) {
			return a == null ? (ObM<YTY>) new Obi<YTY>(): null;
		}
	}

	internal abstract class YJP: YJr<YTu> {
		private ObN currentStep;

		protected internal YJP(YTu a) : base(a) {
		}

		/// <summary>
		/// Repeats the same step instance for as long as its B() reports true; a step other than
		/// the current one ends the chain.
		/// </summary>
		protected internal override ObM<YTu> vJ(ObM<YTu> a) {
			if (a == null) {
				this.currentStep = this.eT();
				return this.currentStep;
			}
			if (((object) a != (object) this.currentStep) || (!this.currentStep.B())) {
				return null;
			}
			return this.currentStep;
		}

		protected internal abstract ObN eT();
	}

	internal sealed class YJW: YJP {
		protected internal YJW(YTu a) : base(a) {
		}

		protected internal override ObN eT() {
			return new ObN();
		}
	}

	internal sealed class YJl: YJr<YTu> {
		protected internal YJl(YTu a) : base(a) {
		}

		protected internal override ObM<YTu> vJ(ObM<YTu> a) {
			return a == null ? new ObW(): null;
		}
	}

	internal sealed class YJG: YJP {
		protected internal YJG(YTu a) : base(a) {
		}

		protected internal override ObN eT() {
			ObN step = new Obl();
			return step;
		}
	}

	internal sealed class YJb: YJr<YTK> {
		public YJb(YTK a) : base(a) {
		}

		protected internal override ObM<YTK> vJ(ObM<YTK> a) {
			return a == null ? new ObG(): null;
		}

		public override string ToString() {
			return "Bulk flow";
		}
	}

	internal sealed class YJF: YJr<YTM> {
		public YJF(YTM a) : base(a) {
		}

		protected internal override ObM<YTM> vJ(ObM<YTM> a) {
			return a == null ? new Obb(): null;
		}

		public override string ToString() {
			return "Copy from flow";
		}
	}
}
