/*
 * A logger that forwards its configuration calls and finished entries to a LogWriterFactory sink
 * and takes its level from that sink. When there is no sink, IsReady is false, so LoggerBase
 * rejects every entry.
 */
using System;

namespace QueryRewriting {
	internal class DelegatingLogger : LoggerBase {
		protected internal LogWriterFactory sink;

		public DelegatingLogger(LogWriterFactory dater, String log) : base(log) {
			if (dater != null) {
				this.sink = dater;
				this.level = dater.N();
			}
		}

		public virtual void AddReceiver(LogBridge logger) {
			if (this.sink != null) {
				this.sink.D(logger);
			}
		}

		public virtual void WriteRecord(LogRecord sq) {
			if (this.sink != null) {
				this.sink.t(sq);
			}
		}

		public virtual void ReadDetails(String logpattern) {
			if (this.sink != null) {
				this.sink.Y(logpattern);
			}
		}

		public virtual void ForwardLine(String logfields) {
			if (this.sink != null) {
				this.sink.i(logfields);
			}
		}

		public virtual void ForwardName(String format) {
			if (this.sink != null) {
				this.sink.N(format);
			}
		}

		/// <summary>
		/// The base class builds the local filters first, and then the same string is passed on to
		/// the sink.
		/// </summary>
		public override void ConfigureFilters(String loglevels) {
			base.ConfigureFilters(loglevels);
			if (this.sink != null) {
				this.sink.j(loglevels);
			}
		}

		protected override void WriteEntry(int segment, String str) {
			// This is only reached through LoggerBase after IsEnabledFor has confirmed that the
			// sink is present.
			this.sink.N(segment, str);
		}

		protected override bool IsReady() {
			bool value = this.sink != null;
			return value;
		}

		protected override ErrorCategory AttachLoggerId(ErrorCategory log) {
			log = base.AttachLoggerId(log);
			if (log.GetThreadId() == null) {
				log = log.WithThreadId(StringUtil.L());
			}
			return log;
		}

		/// <summary>
		/// Clears the sink, the filters and the level, so later log calls fail the IsReady check.
		/// </summary>
		public virtual void Release() {
			if (this.sink != null) {
				LogWriterFactory.x(this.sink.i());
				this.sink = null;
			}
			if (this.filterMap != null) {
				this.filterMap.Clear();
			}
			this.filterMap = null;
			this.level = 0;
		}
	}
}
