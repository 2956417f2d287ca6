/*
 * Trace logger: a message is written only when its level is at or below traceLevel and a log file
 * path has been set. All text goes through Write, which joins category, message and suffix. From
 * there WriteLine opens the CN writer on first use, under a lock shared by every instance. Byte
 * arrays are written as hex dumps.
 */
using System;

namespace dmp200O
{
	internal sealed class VVx : xF
	{
	   private IsU logFile = new IsU();
	   private int traceLevel;
	   private string logOptions;
	   internal CN cnc;

	   public VVx()
	   {
		  r();
	   }

	   public void r()
	   {
		  traceLevel = 0;
		  logFile.B();
	   }

	   /// <summary>
	   /// Statements keep this logger only while this is true, which needs a level above 0 and a
	   /// path that has been set.
	   /// </summary>
	   public bool X()
	   {
		  bool enabled = traceLevel > 0 && logFile.y() > 0;
		  return enabled;
	   }

	   public void K(int level)
	   {
		  traceLevel = level;
	   }

	   public void E(string options)
	   {
		  this.logOptions = options;
	   }

	   /// <summary>
	   /// The path only takes effect before the first write, because WriteLine creates cnc once and
	   /// keeps it.
	   /// </summary>
	   public int M(string path)
	   {
		  int result = logFile.O(path);
		  return result;
	   }

	   public void U()
	   {
		  bool isClosed = cnc == null;
		  if (!isClosed)
		  {
			 CN.s(cnc.M());
		  }
	   }

	   private static char[] HexDigits = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
	   /// <summary>
	   /// Each byte becomes two uppercase hex digits and a space, so 74 is written as 4A followed
	   /// by a space. A line break comes after every 16th byte.
	   /// </summary>
	   private void WriteBytes(int level, string category, byte[] data, int offset, int end)
	   {
		  bool doLog = traceLevel >= level && logFile.y() > 0;
		  if (doLog)
		  {
			 IPL text = new IPL();
			 text.ou("\r\n");
			 int count = 1;
			 for (int index = offset; index < end; index++)
			 {
				byte value = data[index];
				text.ou(HexDigits[((value >> 4) & 0xF)]);
				text.ou(HexDigits[(value & 0xF)]);
				text.ou(" ");
				doLog = count % 16 == 0;
				if (doLog)
				{
				   text.ou("\r\n");
				}

				count++;
			 }

			 this.YV(level, category, text.ToString());
		  }
	   }

	   public void YV(int level, string category, string message)
	   {
		  bool doLog = traceLevel >= level && logFile.y() > 0;
		  if (doLog)
		  {
			 Write(level, category, message, "");
		  }
	   }

	   public void e(int level, string category, string suffix, string first, string second)
	   {
		  Write(level, category, first + " " + second, suffix);
	   }

	   public void YV(int level, string category, byte[] data)
	   {
		  bool hasData = data != null;
		  if (!hasData)
		  {
			 return;
		  }

		  hasData = data.Length == 0;
		  if (hasData)
		  {
			 return;
		  }

		  this.e(level, category, data, 0, data.Length);
	   }

	   public void e(int level, string category, byte[] data, string first, string second)
	   {
		  this.YV(level, category, data);
	   }

	   public void e(int level, string category, byte[] data, int offset, int end)
	   {
		  this.WriteBytes(level, category, data, offset, end);
	   }

	   public void Y(int level, string category, byte[] data, int offset, int end, string first, string second)
	   {
		  this.WriteBytes(level, category, data, offset, end);
	   }

	   public void u(int level, string category, string format, string[] args)
	   {
		  string message = NU.QM(format, args);
		  this.YV(level, category, message);
	   }

	   public void S(int level, string category, string format, string[] args, string first, string second)
	   {
	   }

	   /// <summary>
	   /// Only the level is checked here, and YV still requires a path. The text is Isj.D's result,
	   /// the exception's full type name and NU.JN's result, each on its own line.
	   /// </summary>
	   public void YC(int level, string category, Exception error)
	   {
		  bool skip = level > traceLevel;
		  if (skip)
		  {
			 return;
		  }

		  string typeName = error.GetType().FullName;
		  this.YV(level, category, Isj.D(error) + "\r\n" + typeName + "\r\n" + NU.JN(error));
	   }

	   /// <summary>
	   /// The number is appended directly after the message, with no separator.
	   /// </summary>
	   public void l(int level, string category, string message, int number)
	   {
		  bool doLog = traceLevel >= level && logFile.y() > 0;
		  if (doLog)
		  {
			 IsU buffer = new IsU();
			 buffer.W(number);
			 Write(level, category, message, buffer.v());
		  }
	   }

	   private void Write(int level, string category, string message, string suffix)
	   {
		  bool doLog = traceLevel >= level && logFile.y() > 0;
		  if (doLog)
		  {
			 IsU buffer = new IsU();
			 buffer.r(category);
			 buffer.r(" ");
			 buffer.r(message);
			 buffer.r(suffix);
			 WriteLine(level, buffer.v());
		  }
	   }

	   private static readonly object syncRoot = new object();

	   private void WriteLine(int level, string text)
	   {
		  lock (syncRoot)
		  {
			 // The writer is built from the path, level and options current at the first write;
			 // later changes to those values do not reach it.
			 bool check = cnc == null;
			 if (check)
			 {
				cnc = CN.B(logFile.v(), traceLevel, this.logOptions);
			 }

			 check = cnc != null;
			 if (check)
			 {
				cnc.X(level, text);
			 }
		  }
	   }
	}
}
