/*
 * Wraps a growing chain of ErrorEntry objects in an exception. The constructor seeds the chain and
 * the base message from the first entry, and Append adds later entries to the same instance.
 * Formatting and enumeration run from the most recently added entry back to the first. The chain
 * always holds at least one entry, so GetLastEntry has something to return.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace JiraConnector
{
	//' A linked message/exception chain ' 
	class DiagnosticException : ErrorBase
	{
		//' Fields ' 
		private string message;
		private ErrorContext context = null;
		private EntryList<ErrorEntry> entries = new EntryList<ErrorEntry>();
		
		public DiagnosticException(ErrorEntry entry)
			: base(entry.GetCode() + "", entry.GetMessage())          //' first chain element ' 
		{
			this.message = entry.GetMessage(); this.entries.Add(entry);
		}
		
		private string GetMessageText()
		{
			// When StringHelpers.Kp returns true for the stored message, the last entry's message
			// is used instead.
			if (!StringHelpers.Kp(this.message))
			{
				return this.message;
			}
			return this.GetLastEntry().GetMessage();
		}
		
		//' Overrides ' 
		public override string Message { get { return this.GetMessageText(); } }
		
		//' Public Methods ' 
		public ErrorContext GetContext()
		{
			return this.context;
		}
		/// <summary>
		/// Changes this instance and returns it so the call can be chained.
		/// </summary>
		public DiagnosticException WithContext( ErrorContext context)
		{
			this.context = context;
			return this;
		}
		/// <summary>
		/// Enumerates the entries from the last added to the first.
		/// </summary>
		public IEnumerable<ErrorEntry> GetEntries()
		{
			return new EntryEnumerator<ErrorEntry>(this.entries);
		}
		public ErrorEntry GetLastEntry()
		{
			return this.entries.Ik(this.entries.IN() - 1);
		}
		public static DiagnosticException Append( DiagnosticException exception,  ErrorEntry entry)
		{
			exception.entries.Add(entry);
			return exception;
		}
		public void Report( ErrorReporter reporter,  ReportCategory category)
		{
			if (reporter == null || !reporter.uc(1, category)) { return; } 
			reporter.s(1, category, this.FormatEntries(false), new object[] { });
		}
		/// <summary>
		/// Formats only the last entry, or all entries from the last to the first with details.
		/// </summary>
		public string FormatEntries( bool lastOnly)
		{
			TextBuffer i = new TextBuffer();
			if (lastOnly)
			{
				this.GetLastEntry().WriteTo(i, false);
			}
			else
			{
				// Walks from the newest entry down to index 0. With three entries it writes 2, 1
				// and 0, putting CRLF before the second and third writes only.
				int l = this.entries.IN() - 1;
				while (l >= 0)
				{
					if (l < this.entries.IN() - 1)
					{
						i.gh("\r\n");
					}
					this.entries.Ik(l).WriteTo(i, true);
					l--;
				}
			}
			string F = i.ToString();
			return F;
		}
		public override string ToString()
		{
			return (this.FormatEntries(true));
		}
		
		private sealed class EntryEnumerator<T> : System.Collections.Generic.IEnumerable<T>, System.Collections.Generic.IEnumerator<T>
		{
			//' Overrides ' 
			System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator() { return this.CreateCopy(); }
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return ((System.Collections.Generic.IEnumerable<T>)this).GetEnumerator();
			}
			
			public void Dispose()
			{
			}
			public void Reset()
			{
				throw new System.NotSupportedException();
			}
			public T Current
			{
				get
				{
					return this.collection[this.index];
				}
			}
			object System.Collections.IEnumerator.Current { get { return this.Current; } }
			public bool MoveNext()
			{
				// The index starts at the count and is decremented before Current reads it. With
				// three entries MoveNext yields 2, 1 and 0, then returns false once the index
				// reaches 0.
				return ((this.index != 0) ? ((this.index--) != 0) : false);
			}

			//' Constructors ' 
			public EntryEnumerator(EntryList<T> collection)
			{
				this.collection = collection;
				// The count is read here, and GetEnumerator makes a fresh copy, so each foreach
				// starts from the entries present when it begins.
				this.index = collection.IN();
			}
			private EntryEnumerator<T> CreateCopy()
			{
				return new EntryEnumerator<T>(this.collection);
			}
			
			//' Fields ' 
			private readonly EntryList<T> collection;
			private int index;
		}
	}
}
