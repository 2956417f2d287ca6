/*
 * Wraps an optional query object together with a generated fallback name, a mode, an attached
 * string and an optional timeout timer. Most getters return defaults when no query is present.
 */
using System;

namespace frp240r {
	class YdH : OSW {

		// Fields
		private static int nameCounter = 0;
		/// <summary>
		/// The static counter gives every instance, the shared duy included, a distinct qc-numbered
		/// name.
		/// </summary>
		private String generatedName = "qc" + (nameCounter++);
		internal qq Q;
		private YdV timer;
		private string attachedValue;
		private OSl cMode;

		internal static YdH duy = new YdH(null, default(OSl));

		// Constructors
		internal YdH(qq query, OSl cMode) : base()
		{
			this.Q = query;
			this.cMode = cMode;
		}
	
		// Methods
		public string eK()
		{
			String name = Q == null ? generatedName : Q.QJ();
			return name;
		}

		public int el()
		{
			int id = Q == null ? 0 : Q.QF();
			return id;
		}

		public bool DA(cb thread) {
			// A timer starts only when there is a thread, a query and a positive QF value, which
			// YdV treats as seconds.
			if (thread != null && Q != null && Q.QF() > 0) {
				timer = new YdV();
				timer.br(Q, thread);				
				return true;
			} else {
				return false;
			}
		}

		public bool eG() {
			bool cancelResultCode = false;

			if (timer != null) {
				// Returns whether the timer had already fired. The timer is dropped either way, so
				// a second call returns false.
				cancelResultCode = timer.eX();
				timer = null;
			}
			return cancelResultCode;
		}

		public JzM AZ()
		{
			JzM dynamicQuery = Q == null ? null : Q.Qi().n();
			return dynamicQuery;
		}
		
		public OSW Dv(OSl cMode)
		{
			YdH child = new YdH(Q, cMode);
			child.De(attachedValue);
			OSW connection = child;
			return connection;
		}

		public OSW er()
		{
			YdH child = new YdH(Q, default(OSl));
			child.De(attachedValue);
			OSW connection = child;
			return connection;
		}

		public void De(string value)
		{
			attachedValue = value;
		}

		public string eJ()
		{
			string value = attachedValue;
			return value;
		}

		public bool eF() {
			bool qLastCanceledResultCode = Q == null || Q.QQ();
			return qLastCanceledResultCode;
		}

		public bool eQ()
		{
			try {
				qO conParamMap = Q.Ql();
				// With a null Q the Ql call throws before the null check, and the catch turns that
				// into false.
				bool realAssertedExpressionCacheParam = Q != null && cJ.DN(conParamMap.Fy("OptimizedBatchDelete"), false);
				return realAssertedExpressionCacheParam;
			} catch (Exception) {
				return false;
			}
		}

		public OSl ei()
		{
			OSl mode = cMode;
			return mode;
		}
	}
} // namespace
