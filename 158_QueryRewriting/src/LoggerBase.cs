/*
 * Base class for the loggers. It decides whether an entry passes by checking the level, whether
 * the subclass is ready, and a set of allowed category names. It then builds the text from an
 * optional prefix, the category with the logger id, and the message, and hands it to the
 * subclass's WriteEntry. ConfigureFilters fills the category set from a ';'-separated spec. The
 * formatting log methods swallow any exception raised while building or writing an entry.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace QueryRewriting {
	internal abstract class LoggerBase : CommandContext {
		protected int level;
		protected SyncHashtable<String, String> filterMap;
		protected readonly String loggerId;
		protected String[] defaultCategories;

		protected abstract void WriteEntry(int p0, String p1);
		protected abstract bool IsReady();

		public LoggerBase(String log) {
			this.loggerId = log;
		}

		/// <summary>
		/// In the spec, "-name" removes a category, "name" or "+name" adds one, and DEFAULT adds
		/// every known category; empty entries are skipped.
		/// </summary>
		public virtual void ConfigureFilters(String loglevels) {
			String[] parts = StringUtil.aB(loglevels, true, ';');
			ValueList<String> addedList = new ValueList<String>();
			ValueList<String> removedList = new ValueList<String>();

			bool noDefault = false;
			for (int i = 0; i < parts.Length; i++) {
				String part = parts[i].Trim();

				if (part.StartsWith("-")) {
					part = StringSlice.h(part, 1);
					if (part.Length > 0) {
						removedList.Add(part);
					}
					continue;
				}

				// We don't really need a plus sign, but will treat it as
				// the default behavior
				if (part.StartsWith("+")) {
					part = StringSlice.h(part, 1);
				}
				if (StringUtil.nk(part, "DEFAULT")) {
					noDefault = true;
				} else {
					if (part.Length > 0) {
						addedList.Add(part);
					}
				}
			}

			// A spec with only removals means all categories except the removed ones.
			if (addedList.lK() == 0 && removedList.lK() > 0) {
				noDefault = true;
			}

			String[] logs = (defaultCategories != null && defaultCategories.Length > 0) ? defaultCategories : LogCategory.GetRegisteredNames();

			// In default mode, explicit additions stay as written and every known category is
			// appended. Otherwise each addition is expanded against the known names.
			if (noDefault) {
				foreach (String log in logs) {
					addedList.Add(log);
				}
			} else {
				ValueList<String> traceedList = new ValueList<String>();

				foreach (String part in addedList) {
					String[] infoParts = ExpandPattern(part, logs);
					foreach (String s in infoParts) {
						traceedList.Add(s);
					}
				}
				addedList = traceedList;
			}

			ValueList<String> removed = new ValueList<String>();
			foreach (String part in removedList) {
				String[] infoParts = ExpandPattern(part, logs);
				foreach (String s in infoParts) {
					removed.Add(s);
				}
			}

			// Example: "DEFAULT;-A.B" adds every category and then drops A.B, since a dotted name
			// is used as it is.
			ValueList<String> added = new ValueList<String>();
			foreach (String part in addedList) {
				bool matched = false;
				foreach (String s in removed) {
					if (StringUtil.nk(part, s)) {
						matched = true;
						break;
					}
				}
				if (!matched) {
					added.Add(part);
				}
			}
			addedList = added;

			this.filterMap = new SyncHashtable<String, String>();
			foreach (String part in addedList) {
				this.filterMap.SetValue(StringUtil.Gf(part), part);
			}
		}

		private static String[] ExpandPattern(String pattern, String[] logs) {
			if (StringUtil.uu(pattern)) {
				return new String[0];
			} else if (pattern.IndexOf(".") != -1) {
				return new String[] { pattern };
			} else {
				ValueList<String> list = new ValueList<String>();
				foreach (String s in logs) {
					if (StringUtil.aD(s, pattern, true)) {
						list.Add(s);
					}
				}
				return list.D(typeof(String));
			}
		}

		public virtual int GetLevel() {
			return this.level;
		}

		/// <summary>
		/// An entry passes when its level is no higher than this.level and the subclass is ready.
		/// After that, a null category passes, a missing or empty filter map lets everything
		/// through, and otherwise the category's full name must be a key in the map.
		/// </summary>
		public virtual bool IsEnabledFor(int segment, ErrorCategory log) {
			if (segment > this.level) {
				return false;
			}
			if (!(IsReady())) {
				return false;
			}
            if (log == null) {
                return true;
            }

			bool value = false;
			if (this.filterMap == null || this.filterMap.GetCount() == 0) {
				value = true;
			} else {
				value = this.filterMap.ContainsKey(log.GetFullName());
			}
			return value;
		}

		/// <summary>
		/// The delegate runs only after the entry is found to be enabled, so costly text is built
		/// only when it will be written.
		/// </summary>
		public virtual void LogDeferred(int segment, ErrorCategory log, LogEntry trace) {
			try {
				if (trace != null && IsEnabledFor(segment, log)) {
					String s = trace();
					StringBuilder buffer = new StringBuilder();
					AppendPrefix(buffer);
					if (log != null) {
						log = this.AttachLoggerId(log);
						log.AppendTo(buffer);
					}
					buffer.Append(s);
					this.WriteEntry(segment, buffer.ToString());
				}
			} catch (Exception) {
			}
		}

		public virtual void LogFormatted(int segment, ErrorCategory log, String format, params Object[] args) {
			if (!(IsEnabledFor(segment, log))) {
				return;
			}
			try {
				bool logVaild = log != null;
				bool argsVaild = args != null && args.Length > 0;
				StringBuilder buffer = new StringBuilder();
				AppendPrefix(buffer);
				if (logVaild) {
					log = this.AttachLoggerId(log);
					log.AppendTo(buffer);
				}
				// With no args, the format text is appended as it is and never passed to the
				// formatter.
				if (argsVaild) {
					buffer.Append(StringUtil.VD(format, true, args));
				} else {
					buffer.Append(format);
				}
				this.WriteEntry(segment, buffer.ToString());
			} catch (Exception) {
			}
		}

		public virtual void LogHexDump(int segment, ErrorCategory log, byte[] b, int off, int end) {
			if (!(IsEnabledFor(segment, log))) {
				return;
			}
			try {
				StringBuilder buffer = new StringBuilder();
				AppendPrefix(buffer);
				buffer.Append("\r\n");
				bool first = true;
				// Each byte becomes two uppercase hex digits and a space, with a line break after
				// every 16. Bytes go out in entries of up to 4096, so 5000 bytes give two entries
				// of 4096 and 904. Entries after the first carry " (Continued)" in the category's
				// extra text.
				for (int i = off; i < end; ) {
					for (int count = 1; i < end && count <= 4096; i++, count++) {
						int val = (int) b[i] & 0xff;
						buffer.Append(hexDigits[(val >> 4) & 0xF]);
						buffer.Append(hexDigits[val & 0xF]);
						buffer.Append(" ");
						if (count % 16 == 0) {
							buffer.Append("\r\n");
						}
					}
					LogFormatted(segment, log, buffer.ToString());
					buffer.Length = 0;
					buffer.Append("\r\n");
					if (first) {
						if (log != null) {
							log = log.WithExtra(log.GetExtra() + " (Continued)");
						}
					}
					first = false;
				}
			} catch (Exception) {
			}
		}

		public virtual void LogException(int segment, ErrorCategory log, Exception error) {
			// Level 0 skips this check, but LogFormatted still checks enablement. A
			// DriverException reports itself through this logger instead of being formatted here.
			if (segment != 0 && !(IsEnabledFor(segment, log))) {
				return;
			}

			if (error == null) {
				return;
			} else if (error is DriverException) {
				((DriverException) error).Report(this, log);
				return;
			}

			try {
				String cname = error.GetType().FullName;
				LogFormatted(segment, log, StringUtil.hR(error) + "\r\n" + cname + "\r\n" + this.FormatStackTraces(error));
			} catch (Exception) {
			}
		}

		protected virtual ErrorCategory AttachLoggerId(ErrorCategory log) {
			// The logger id is set as the source only when no source is set and the id is not
			// "NO_ID".
			if (!(log.GetSource() != null || loggerId.Equals("NO_ID"))) {
				log = log.WithSource(loggerId);
			}
			return log;
		}

		protected virtual void AppendPrefix(StringBuilder buffer) {
		}

		protected String FormatStackTraces(Exception error) {
			TextBuilder sb = new TextBuilder();
			// Collects the stack trace of each exception along the inner-exception chain.
			while (error != null) {
				sb.QQ(0, sb.Y() == 0 ? error.StackTrace : error.StackTrace + "\r\n");
				error = error.InnerException;
			}
			return sb.ToString();
		}

		protected static char[] hexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
	}
}
