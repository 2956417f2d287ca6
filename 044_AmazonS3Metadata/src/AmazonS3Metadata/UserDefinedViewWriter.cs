/*
 * Collects named queries into brace-delimited text between Begin and End, while holding the write
 * lock that Begin takes from S(). Each AppendQuery call adds one entry mapping a view name to an
 * object with a "query" member. End closes the text, passes it to ViewCompiler.W, resets Output
 * and releases the lock, so Begin must run first.
 */
using System.Runtime;

namespace AmazonS3Metadata
{
	internal sealed class UserDefinedViewWriter : ViewWriterBase
	{
		internal IntStack Output;
		public UserDefinedViewWriter(string name, ExecutionLogger logger) : base(name, logger)
		{
		}
		public void Begin()
		{
			HybridReadWriteLock writeLock = S();
			writeLock.EnterWriteWithDefaultTimeout();
			bool exists = !(this.Output == null);
			if (!exists)
			{
				this.Output = new IntStack();
			}
			else
			{
				this.Output.V(0);
			}
		}
		public void End()
		{
			// No compile happens if Begin never ran or no entry was appended, but the lock is
			// still released below.
			bool skip = this.Output == null || !(this.Output.B() > 0);
			if (!skip)
			{
				this.Output.Oh(ResponseDecoder.s).Oh("}");
				skip = !ResponseDecoder.M(fqs);
				if (!skip)
				{
					ResponseDecoder.VN(fqs);
				}
				try
				{
					ViewCompiler.W(ViewKinds.D, this.Output.ToString(), fqs, 2, false);
				}
				catch (FlattenException ex)
				{
					FlattenException error = ex;
					skip = base.m == null;
					if (!skip)
					{
						ExecutionLogger logger = base.m;
						int level = 1;
						string source = "UserDefinedViewWriter";
						string message = "Closing the user defined view failed. Error: {0}";
						string[] args = new string[1];
						args[0] = ResponseDecoder.yp(error);
						logger.Av(level, source, message, args);
					}
					// The error is logged and the write lock released, then the error is passed on.
					try
					{
						S().ExitWrite();
					}
					catch (FlattenException)
					{
					}
					throw error;
				}
				this.Output.V(0);
			}
			else
			{
				skip = !ResponseDecoder.M(fqs);
				if (!skip)
				{
					ResponseDecoder.VN(fqs);
				}
			}
			// Both branches reach this release. A failure here is logged at level 3 and not
			// rethrown, unlike a compile failure.
			try
			{
				HybridReadWriteLock writeLock = S();
				writeLock.ExitWrite();
			}
			catch (FlattenException ex2)
			{
				FlattenException error = ex2;
				skip = base.m == null;
				if (!skip)
				{
					ExecutionLogger logger = base.m;
					int level = 3;
					string source = "UserDefinedViewWriter";
					string message = "Closing the user defined view failed. Error: {0}";
					string[] args = new string[1];
					args[0] = ResponseDecoder.yp(error);
					logger.Av(level, source, message, args);
				}
			}
		}
		/// <summary>
		/// Output stays null until Begin runs, so calling this first throws.
		/// </summary>
		public void AppendQuery(string viewName, string query)
		{
			// A count of 0 marks the first entry, which opens the brace. Later entries start with
			// a comma instead.
			bool notFirst = !(this.Output.B() == 0);
			if (!notFirst)
			{
				this.Output.Oh("{").Oh(ResponseDecoder.s);
			}
			else
			{
				this.Output.Oh(",").Oh(ResponseDecoder.s);
			}
			this.Output.Oh("\t").Oh(ResponseDecoder.Js(viewName)).Oh(":{").Oh(ResponseDecoder.s);
			this.Output.Oh("\t").Oh("\t\"query\":").Oh(ResponseDecoder.Js(query)).Oh(ResponseDecoder.s);
			this.Output.Oh("\t}");
		}
	}
}
