/*
 * Common filtering and formatting for log targets. An entry is kept only if its type is at or
 * below the verbosity, a concrete target exists and, when a category map is set, its category is
 * listed. Log builds the text from an optional prefix, the prepared record and the message, then
 * hands it to the subclass's EmitMessage. WriteBlock and the exception overload turn bytes and
 * exception chains into text and route them through Log. Failures while formatting or emitting are
 * caught and dropped in Log and WriteBlock.
 */
using System;
using System.Text;
namespace QueryRewriting
{
	internal abstract class TargetBase : IOutputSink
	{
		protected int verbosity;

		protected MultiValueMap<string, string> categoryMap;

		protected readonly string instanceId;

		protected string[] fallbackNames;

		protected static char[] hexDigits = new char[]
		{
			'0',
			'1',
			'2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'8',
			'9',
			'A',
			'B',
			'C',
			'D',
			'E',
			'F'
		};

		protected abstract void EmitMessage(int type, string message);

		protected abstract bool HasTarget();

		public TargetBase(string prefix)
		{
			this.instanceId = prefix;
		}

		/// <summary>
		/// Parses a semicolon list of category names: a leading minus excludes a name, a leading
		/// plus or no sign includes it, and DEFAULT includes every available name. Names without a
		/// dot are prefixes expanded against the available list; dotted names are kept as written.
		/// For example, "-Net" alone has no includes, so every available name is taken and those
		/// starting with "Net" are then removed.
		/// </summary>
		public virtual void ParseFilter(string names)
		{
			string[] array = StringUtil2.Split(names, true, ';');
			ResultList<string> included = new ResultList<string>();
			ResultList<string> excluded = new ResultList<string>();
			bool useDefault = false;
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i].Trim();
				if (text.StartsWith("-"))
				{
					text = StringHelper.SubstringFrom(text, 1);
					if (text.Length > 0)
					{
						excluded.Add(text);
					}
				}
				else
				{
					if (text.StartsWith("+"))
					{
						text = StringHelper.SubstringFrom(text, 1);
					}
					if (StringUtil2.EqualsIgnoreCase(text, "DEFAULT"))
					{
						useDefault = true;
					}
					else if (text.Length > 0)
					{
						included.Add(text);
					}
				}
			}
			if (included.Size() == 0 && excluded.Size() > 0)
			{
				useDefault = true;
			}
			// Available names come from fallbackNames when set, otherwise from the registered
			// categories.
			string[] available = (this.fallbackNames != null && this.fallbackNames.Length > 0) ? this.fallbackNames : LogCategory.GetRegisteredNames();
			if (useDefault)
			{
				foreach (string name in available)
				{
					included.Add(name);
				}
			}
			else
			{
				ResultList<string> expanded = new ResultList<string>();
				foreach (string pattern in included)
				{
					foreach (string name in TargetBase.ExpandCategory(pattern, available))
					{
						expanded.Add(name);
					}
				}
				included = expanded;
			}
			ResultList<string> removed = new ResultList<string>();
			foreach (string pattern in excluded)
			{
				foreach (string name in TargetBase.ExpandCategory(pattern, available))
				{
					removed.Add(name);
				}
			}
			ResultList<string> remaining = new ResultList<string>();
			foreach (string name in included)
			{
				bool isRemoved = false;
				foreach (string other in removed)
				{
					if (StringUtil2.EqualsIgnoreCase(name, other))
					{
						isRemoved = true;
						break;
					}
				}
				if (!isRemoved)
				{
					remaining.Add(name);
				}
			}
			this.categoryMap = new MultiValueMap<string, string>();
			foreach (string name in remaining)
			{
				// Keys are normalized names, while IsSupported looks up record.BuildDetail()
				// unchanged, so a record matches only when its detail equals that normalized form.
				this.categoryMap.Put(StringUtil2.Normalize(name), name);
			}
		}

		private static string[] ExpandCategory(string str, string[] names)
		{
			if (StringUtil2.IsNullOrEmpty(str))
			{
				return new string[0];
			}
			if (str.IndexOf(".") != -1)
			{
				return new string[]
				{
					str
				};
			}
			ResultList<string> matches = new ResultList<string>();
			string[] array = names;
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				if (StringUtil2.StartsWith(text, str, true))
				{
					matches.Add(text);
				}
			}
			return matches.ToArray(typeof(string));
		}

		public virtual int GetCount()
		{
			return this.verbosity;
		}

		public virtual bool IsSupported(int type, IChainBuilder record)
		{
			// A null record, or a null or empty category map, lets every category through.
			return type <= this.verbosity && this.HasTarget() && (record == null || this.categoryMap == null || this.categoryMap.Size() == 0 || this.categoryMap.ContainsKey(record.BuildDetail()));
		}

		public virtual void Log(int type, IChainBuilder record, string message, params object[] args)
		{
			if (!this.IsSupported(type, record))
			{
				return;
			}
			try
			{
				bool hasRecord = record != null;
				bool hasArgs = args != null && args.Length > 0;
				StringBuilder stringBuilder = new StringBuilder();
				this.AppendPrefix(stringBuilder);
				if (hasRecord)
				{
					record = this.PrepareRecord(record);
					record.AppendToBuilder(stringBuilder);
				}
				if (hasArgs)
				{
					stringBuilder.Append(StringUtil2.Format(message, true, args));
				}
				else
				{
					stringBuilder.Append(message);
				}
				this.EmitMessage(type, stringBuilder.ToString());
			}
			catch (Exception)
			{
			}
		}

		public virtual void WriteBlock(int type, IChainBuilder record, byte[] b, int off, int len)
		{
			if (!this.IsSupported(type, record))
			{
				return;
			}
			try
			{
				StringBuilder stringBuilder = new StringBuilder();
				this.AppendPrefix(stringBuilder);
				stringBuilder.Append("\r\n");
				bool first = true;
				int i = off;
				// Each byte is written as two hex digits, 16 per line, and every 4096 bytes go out
				// as a separate Log call. For example, with off 0 and len 5000 there is one entry
				// of 4096 bytes and one of 904, and the second carries the record's title with "
				// (Continued)" added.
				while (i < len)
				{
					for (int j = 1; i < len && j <= 4096; j++, i++)
					{
						byte value = b[i];
						stringBuilder.Append(TargetBase.hexDigits[(value >> 4) & 15]);
						stringBuilder.Append(TargetBase.hexDigits[value & 15]);
						stringBuilder.Append(" ");
						if (j % 16 == 0)
						{
							stringBuilder.Append("\r\n");
						}
					}
					this.Log(type, record, stringBuilder.ToString(), new object[0]);
					stringBuilder.Length = 0;
					stringBuilder.Append("\r\n");
					if (first && record != null)
					{
						record = record.ChainValue(record.BuildTitle() + " (Continued)");
					}
					first = false;
				}
			}
			catch (Exception)
			{
			}
		}

		public virtual void Log(int type, IChainBuilder record, Exception exception)
		{
			// Type 0 skips this check, so a DriverException goes to its own LogTo regardless;
			// other exceptions are still filtered inside the message overload.
			if (type != 0 && !this.IsSupported(type, record))
			{
				return;
			}
			if (exception == null)
			{
				return;
			}
			if (exception is EvdeFen.Sql.DriverException)
			{
				((EvdeFen.Sql.DriverException)exception).LogTo(this, record);
				return;
			}
			try
			{
				string fullName = exception.GetType().FullName;
				this.Log(type, record,
					StringUtil2.GetExceptionMessage(exception)
					+ "\r\n"
					+ fullName
					+ "\r\n"
					+ this.GetExceptionDetails(exception),
					new object[0]);
			}
			catch (Exception)
			{
			}
		}

		protected virtual IChainBuilder PrepareRecord(IChainBuilder record)
		{
			// Adds the instance id when the record has no key, unless the id is "NO_ID".
			if (record.BuildKey() == null && !this.instanceId.Equals("NO_ID"))
			{
				record = record.ChainText(this.instanceId);
			}
			return record;
		}

		protected virtual void AppendPrefix(StringBuilder buffer)
		{
		}

		protected string GetExceptionDetails(Exception s)
		{
			TextBuilder textBuilder = new TextBuilder();
			while (s != null)
			{
				// Each stack trace is inserted at the start, so the innermost comes first: an
				// outer A with inner B yields B, a line break, then A.
				textBuilder.Insert(0, (textBuilder.GetLength() == 0) ? s.StackTrace : (s.StackTrace + "\r\n"));
				s = s.InnerException;
			}
			return textBuilder.ToString();
		}
	}
}
