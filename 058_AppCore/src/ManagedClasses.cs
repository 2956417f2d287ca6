/*
 * Supplies several facilities: log file specifications, a glob-style wildcard matcher, a
 * reference-counted logger per file, and an infix expression parser with an evaluator.
 * SharedLogger instances live in a static registry keyed by upper-cased path, and each Acquire
 * needs a matching Release. Lines written through a logger go either to an attached sink or into a
 * queue that a LogFileWriter thread drains to disk, rolling the file by size and exiting after
 * about two idle seconds. The queue object is also the lock and wake-up signal between callers and
 * that thread. ExpressionNode.ParseTokens builds a tree of parameter, constant, unary and binary
 * nodes with two stacks, and EvaluateAsString walks that tree against an argument array.
 */
using System;
using System.Threading;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Reflection.Emit;
using System.ServiceProcess;
using Microsoft.VisualBasic;
using System.Windows.Forms;
#pragma warning disable 0168


namespace App.Core
{
  /// <summary>
  /// Holds a log file's name, directory and match pattern; the two shorter constructors leave no
  /// field null, so FullPath and Matches can use them directly.
  /// </summary>
  sealed class LogFileSpec
  {
    public string FileName;
    public string Name;
    public string Directory;
    public string Pattern;
    public LogFileSpec()
    {
      FileName = "";
      Name = "";
      Directory = "";
      Pattern = "";
    }
    /// <summary>
    /// The pattern doubles as the file name, so FullPath returns the pattern itself while Directory
    /// stays empty.
    /// </summary>
    public LogFileSpec(string pattern)
    {
      FileName = (pattern);
      Name = "";
      Directory = "";
      Pattern = (pattern);
    }
    public LogFileSpec(string name, string fileName, string directory, string pattern)
    {
      FileName = fileName;
      Name = name;
      Directory = directory;
      Pattern = (pattern);
    }
    /// <summary>
    /// Adds a "/" only when Directory is non-empty and does not already end in one: "logs" with
    /// "a.log" gives "logs/a.log", "logs/" gives the same, and an empty Directory gives just
    /// "a.log".
    /// </summary>
    public string FullPath()
    {
      string path = FileName;
      string result = "";
      if (Directory.Length > 0 && !Directory.EndsWith("/"))
      {
        path = "/" + path;
      }
      path = Directory + path;
      result = path;
      return result;
    }
    public bool Matches(string value)
    {
      // True if any of three TextUtil.N calls succeeds, tried in order; the first two pass Pattern
      // or FileName before value, while the third passes value first and the full path second.
      bool matched = TextUtil.N(Pattern, value) || TextUtil.N(FileName, value) || TextUtil.N(value, FullPath());
      return matched;
    }
  }

  /// <summary>
  /// Glob-style matcher: '*' takes any run of characters including none, '?' exactly one, "[...]"
  /// one character from a set or range, and '\' makes the next pattern character literal.
  /// </summary>
  sealed class WildcardMatcher
  {
    public static bool Matches(string text, string pattern, bool ignoreCase)
    {
      bool matched = MatchAt(text.ToCharArray(), 0, pattern.ToCharArray(), 0, ignoreCase);
      return matched;
    }
    /// <summary>
    /// Walks both arrays with ti and pi, looping for single-character steps and recursing only at
    /// '*'; success needs both to run out together. Example: "app1.log" against "app?.l*" matches
    /// "app", lets '?' take '1', matches ".l", and the trailing '*' returns true at once.
    /// </summary>
    public static bool MatchAt(char[] text, int ti, char[] pattern, int pi, bool ignoreCase)
    {
      while (true)
      {
        if (pattern.Length == pi)
        {
          return (text.Length == ti);
        }
        // Once text is used up only '*' can still match, as empty; any other pattern character
        // fails here, which also keeps the later text[ti] reads in range.
        if (text.Length == ti && pattern[pi] != (char)('*'))
        {
          return (false);
        }
        // A trailing '*' accepts whatever text remains; otherwise the rest of the pattern is tried
        // at each text position from ti to the end, shortest first, including the empty remainder.
        if (pattern[pi] == (char)('*'))
        {
          pi++;
          if (pattern.Length == pi)
          {
            return true;
          }
          while (true)
          {
            if (MatchAt(text, ti, pattern, pi, ignoreCase))
            {
              return true;
            }
            if (text.Length == ti)
            {
              return false;
            }
            ti++;
          }
        }
        else if (pattern[pi] == (char)('?'))
        {
          pi++;
          ti++;
        }
        else if (pattern[pi] == (char)('['))
        {
          // Scans set entries until text[ti] fits one; reaching ']' or the pattern's end without a
          // fit means no match. Case folding does not apply inside sets.
          pi++;
          while (true)
          {
            if (pattern.Length == pi || pattern[pi] == (char)(']'))
            {
              return (false);
            }
            if (pattern[pi] == text[ti])
            {
              break;
            }
            // A range accepts text[ti] between its ends in either order, so "[a-f]" and "[f-a]"
            // both take 'c'; a failed range skips all three of its characters.
            if (pi + 1 < pattern.Length && pattern[pi + 1] == (char)('-'))
            {
              if (pattern.Length <= pi + 2)
              {
                return (false);
              }
              char chr = pattern[pi + 2];
              if (pattern[pi] <= text[ti] && chr >= text[ti])
              {
                break;
              }
              if (pattern[pi] >= text[ti] && chr <= text[ti])
              {
                break;
              }
              pi += 2;
            }
            pi++;
          }
          // After a hit, pi moves to the set's closing ']' so matching resumes past the whole set;
          // without a ']' it is pulled back so the next increment leaves it at the pattern's end.
          while (pattern.Length == pi || pattern[pi] != (char)(']'))
          {
            if (pattern.Length == pi)
            {
              pi--;
              break;
            }
            pi++;
          }
          pi++;
          ti++;
        }
        else
        {
          // "\*" matches only a literal '*'; a backslash as the last pattern character fails.
          if (pattern[pi] == (char)('\\'))
          {
            pi++;
            if (pattern.Length == pi)
            {
              return (false);
            }
          }
          char chr1 = pattern[pi];
          char chr2 = text[ti];
          if (ignoreCase)
          {
            chr1 = char.ToUpper(chr1);
            chr2 = char.ToUpper(chr2);
          }
          if (chr1 != chr2)
          {
            return (false);
          }
          pi++;
          ti++;
        }
      }
    }
  }

  /// <summary>
  /// One logger per log path, shared through the static Registry and counted by refCount; each line
  /// goes either straight to a sink or through the queue to a background LogFileWriter thread.
  /// </summary>
  class SharedLogger
  {
    /// <summary>
    /// Lines waiting for the file; it is also the monitor that this class and its LogFileWriter
    /// lock and signal on.
    /// </summary>
    private ResultRows queue;

    /// <summary>
    /// Once a sink is set, WriteEntry hands it every line unstamped, ignores maxLevel, and queues
    /// nothing for the file.
    /// </summary>
    public void SetSink(ILogSink sink)
    {
      this.sink = sink;
    }
    public string GetKey()
    {
      string result = key;
      return result;
    }
    /// <summary>
    /// Keys are upper-cased paths, so paths differing only in letter case share one logger;
    /// Acquire, Find and Release all hold its monitor.
    /// </summary>
    private static LoggerRegistry Registry = new LoggerRegistry();
    /// <summary>
    /// Returns null when new LogFile(file).V() yields null or empty. A known key gets one more
    /// reference and its maxLevel only rises: acquiring with 3 and then 1 leaves 3. A new key
    /// starts at one reference with maxSize from ValueParser.c(maxSize). Each successful call needs
    /// one Release(GetKey()).
    /// </summary>
    public static SharedLogger Acquire(string file, int level, string maxSize)
    {
      System.Threading.Monitor.Enter(Registry);
      try
      {
        SharedLogger logger = null;
        string path = new LogFile(file).V();
        if (path != null && path.Length > 0)
        {
          string upper = path.ToUpper();
          if (Registry.ContainsKey(upper))
          {
            logger = (SharedLogger)Registry.u(upper);
            logger.refCount++;
            if (level > logger.maxLevel)
            {
              logger.maxLevel = level;
            }
          }
          else
          {
            logger = new SharedLogger(upper, path);
            logger.maxLevel = level;
            logger.maxSize = ValueParser.c(maxSize);
            logger.refCount = 1;
            Registry.B(upper, logger);
          }
        }
        return logger;
      }
      finally
      {
        System.Threading.Monitor.Exit(Registry);
      }
    }
    /// <summary>
    /// Leaves refCount alone; for an unregistered key it returns a new logger that is never added
    /// to Registry, so its maxLevel stays 0.
    /// </summary>
    public static SharedLogger Find(string file)
    {
      System.Threading.Monitor.Enter(Registry);
      try
      {
        SharedLogger logger = null;
        string path = new LogFile(file).V();
        if (path != null && path.Length > 0)
        {
          string upper = path.ToUpper();
          if (Registry.ContainsKey(upper))
          {
            logger = (SharedLogger)Registry.u(upper);
          }
          else
          {
            logger = new SharedLogger(upper, path);
          }
        }
        return logger;
      }
      finally
      {
        System.Threading.Monitor.Exit(Registry);
      }
    }
    /// <summary>
    /// key must be the upper-cased form that GetKey returns. At zero references the writer is told
    /// to stop and its thread awaited before the entry is dropped, all under the Registry lock, so
    /// Acquire and Find calls wait until that file is closed.
    /// </summary>
    public static void Release(string key)
    {
      System.Threading.Monitor.Enter(Registry);
      try
      {
        if (!ValueParser.dJ(key) && Registry.ContainsKey(key))
        {
          SharedLogger logger = (SharedLogger)Registry.u(key);
          logger.refCount--;
          if (logger != null && logger.refCount == 0)
          {
            logger.StopWriter();
            logger.WaitForWriter();
            if (Registry.ContainsKey(key))
            {
              Registry.m(key);
            }
          }
        }
      }
      finally
      {
        System.Threading.Monitor.Exit(Registry);
      }
    }
    private SharedLogger(string key, string path)
    {
      queue = new ResultRows();
      this.key = key;
      this.path = path;
      maxLevel = 0;
      maxSize = 0;
      refCount = 0;
      writer = null;
      writerThread = null;
    }
    private long maxSize;
    /// <summary>
    /// Acquire calls not yet matched by Release; the writer is stopped when it reaches zero.
    /// </summary>
    private int refCount;
    private LogFileWriter writer;

    /// <summary>
    /// Highest level that reaches the file; greater levels are dropped while no sink is set.
    /// </summary>
    private int maxLevel;
    private string key;
    private string path;

    private System.Threading.Thread writerThread;
    private ILogSink sink;
    /// <summary>
    /// Spins until the writer thread ends; returns at once when no thread was started.
    /// </summary>
    public void WaitForWriter()
    {
      if (writerThread != null)
      {
        while (writerThread.IsAlive)
        {
          // WAIT
        }
      }
    }
    public void Write(int level, string message)
    {
      WriteEntry(level, message, null, true);
    }
    public void WriteFormat(int level, string message, string[] args)
    {
      WriteEntry(level, message, args, true);
    }
    /// <summary>
    /// Drops the line when message is null or ValueParser.dJ(path) holds, and drops levels above
    /// maxLevel unless a sink is set; level -1 always passes the level check. With args the text
    /// comes from ValueParser.kG(message, args).
    /// </summary>
    public void WriteEntry(int level, string message, string[] args, bool stamp)
    {
      if (ValueParser.dJ(path) || message == null)
      {
        return;
      }
      if (level != -1 && level > maxLevel && sink == null)
      {
        return;
      }
      string text = message;
      if (args != null && args.Length > 0)
      {
        text = ValueParser.kG(message, args);
      }
      TextBuilder line = new TextBuilder();
      // Leading '\r', '\n' and '\t' characters stay in front, followed by the local time with
      // offset, a tab, the level and a tab: "\nStarted" at level 2 becomes "\n", the time,
      // "\t2\tStarted".
      if (stamp && sink == null)
      {
        string time = System.DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
        int start = 0;
        for (start = 0; start < text.Length; start++)
        {
          char ch = text[start];
          if (ch == (char)('\r') || ch == (char)('\n') || ch == (char)('\t'))
          {
            line.rO(ch);
            continue;
          }
          break;
        }
        line.rO(time).rO("\t").rO(level).rO("\t").rO(TextUtil.F(text, start));
      }
      else
      {
        line.rO(text);
      }
      if (sink != null)
      {
        sink.B(line.ToString(), level);
      }
      else
      {
        Enqueue(line.ToString());
      }
    }
    /// <summary>
    /// Only raises the writer's stop flag under the queue lock; Run notices it on its next pass and
    /// leaves after writing one more snapshot.
    /// </summary>
    private void StopWriter()
    {
      if (writer != null)
      {
        System.Threading.Monitor.Enter(queue);
        try
        {
          writer.RequestStop();
        }
        finally
        {
          System.Threading.Monitor.Exit(queue);
        }
      }
    }
    /// <summary>
    /// Adding, ensuring a writer thread and pulsing all happen under the queue lock, so a writer
    /// blocked in Monitor.Wait wakes at once instead of after its 100 ms timeout.
    /// </summary>
    private void Enqueue(string line)
    {
      System.Threading.Monitor.Enter(queue);
      try
      {
        queue.Add(line);
        EnsureWriter();
        Pulse(queue);
      }
      finally
      {
        System.Threading.Monitor.Exit(queue);
      }
    }
    /// <summary>
    /// One LogFileWriter per logger is reused across threads. A thread that set idleExit will take
    /// no more lines, so it is joined and replaced; joining under the queue lock works because that
    /// thread has already released it. idleExit is cleared first so the new Run does not quit
    /// immediately.
    /// </summary>
    private void EnsureWriter()
    {
      if (writer == null)
      {
        writer = new LogFileWriter(path, maxSize, queue);
      }
      if (writerThread != null && writerThread.IsAlive && writer.idleExit)
      {
        writerThread.Join();
      }
      if (writerThread == null || !(writerThread.IsAlive))
      {
        writer.idleExit = false;
        writerThread = new System.Threading.Thread(writer.Run);
        writerThread.Start();
      }
    }
    private static void Pulse(object target)
    {
      System.Threading.Monitor.PulseAll(target);
    }
  }

  /// <summary>
  /// Appends the lines of a shared queue to one file from its own thread, reopening the path once
  /// maxSize is reached. fileSize is the size measured at the last open, flush or close; pending
  /// counts output since.
  /// </summary>
  sealed class LogFileWriter
  {
    private System.IO.TextWriter writer = null;
    private ResultRows queue;
    private string path;
    private long maxSize;
    private long fileSize;
    private long pending;
    private bool stopRequested;
    /// <summary>
    /// Set by Run when it leaves idle; EnsureWriter reads it to decide a new thread is needed and
    /// clears it.
    /// </summary>
    internal bool idleExit;

    public LogFileWriter(string path, long maxSize, ResultRows queue)
    {
      this.path = path;
      this.maxSize = maxSize;
      this.queue = queue;
      fileSize = 0;
      pending = 0;
      stopRequested = false;
    }
    /// <summary>
    /// Each pass copies and clears the queue under its lock, then writes the copy outside it so
    /// callers keep enqueueing. An empty copy waits up to 100 ms for a pulse; a non-empty one moves
    /// the idle deadline 2000 ms ahead. An empty copy after the deadline sets idleExit and ends the
    /// loop. Errors end it silently, and the finally block closes the file.
    /// </summary>
    public void Run()
    {
      stopRequested = false;
      if (ValueParser.dJ(path))
      {
        stopRequested = true;
        return;
      }
      try
      {
        Open();
        // A stop seen at the top of a pass is honored only after that pass's copy is written, so
        // lines queued before the stop request still reach the file.
        bool stopping = false;
        long deadline = CurrentMillis() + 2000;
        while (true)
        {
          if (stopRequested)
          {
            stopping = true;
          }
          ResultRows rows;
          System.Threading.Monitor.Enter(queue);
          try
          {
            rows = (ResultRows)queue.Clone();
            queue.Clear();
            if (rows.Q() == 0 && CurrentMillis() > deadline)
            {
              idleExit = true;
            }
          }
          finally
          {
            System.Threading.Monitor.Exit(queue);
          }
          int count = rows.Q();
          if (idleExit)
          {
            break;
          }
          for (int j = 0; j < count; j++)
          {
            // Only a batch's last line requests a flush, so a batch costs one flush unless pending
            // passes 512000 first.
            WriteLine((string)rows.c(j), j == count - 1);
          }
          System.Threading.Monitor.Enter(queue);
          try
          {
            if (stopRequested && stopping)
            {
              return;
            }
            if (count == 0)
            {
              Wait(queue, 100);
            }
            else
            {
              deadline = CurrentMillis() + 2000;
            }
          }
          finally
          {
            System.Threading.Monitor.Exit(queue);
          }
        }
      }
      catch (System.Exception)
      {
      }
      finally
      {
        try
        {
          Close();
          stopRequested = true;
        }
        catch (System.Exception)
        {
        }
      }
    }
    public void RequestStop()
    {
      stopRequested = true;
    }
    /// <summary>
    /// Opens the file for appending in UTF-8 and measures it through new LogFile(path).W(); a call
    /// while already open does nothing.
    /// </summary>
    private void Open()
    {
      lock (SyncRoot)
      {
        if (writer == null)
        {
          writer = new System.IO.StreamWriter(path, true, System.Text.Encoding.UTF8);
          fileSize = new LogFile(path).W();
          pending = 0;
        }
      }
    }
    /// <summary>
    /// Rolls before writing, so the size check counts all earlier output. pending grows by the
    /// length of ValueParser.gN(line); a flush resets it and re-measures fileSize.
    /// </summary>
    private void WriteLine(string line, bool flush)
    {
      lock (SyncRoot)
      {
        if (writer != null && line != null)
        {
          RollIfNeeded();
          writer.WriteLine(line);
          pending += ValueParser.gN(line).Length;
          if (flush || pending > 512000)
          {
            writer.Flush();
            pending = 0;
            fileSize = new LogFile(path).W();
          }
        }
      }
    }
    private void Close()
    {
      lock (SyncRoot)
      {
        if (writer != null)
        {
          writer.Close();
        }
        fileSize = new LogFile(path).W();
        pending = 0;
        writer = null;
      }
    }
    /// <summary>
    /// A maxSize of zero or less turns rolling off. Otherwise, once pending plus fileSize reaches
    /// maxSize, the file is closed, ValueParser.N(path) runs, and the path is reopened and
    /// re-measured. Close and Open take SyncRoot again inside WriteLine's lock, which Monitor
    /// allows for the same thread.
    /// </summary>
    private void RollIfNeeded()
    {
      if (0 < maxSize)
      {
        if (pending + fileSize >= maxSize)
        {
          Close();
          ValueParser.N(path);
          Open();
        }
      }
    }
    /// <summary>
    /// Static, so writers of different loggers and files take turns on it.
    /// </summary>
    private static object SyncRoot = new object();

    private static void Wait(object target, int timeout)
    {
      System.Threading.Monitor.Wait(target, timeout);
    }
    /// <summary>
    /// Ticks are 100 ns, so dividing by 10000 gives milliseconds; only differences feed the 2000 ms
    /// deadline, so the subtracted base does not affect results.
    /// </summary>
    private static long CurrentMillis()
    {
      long millis = (DateTime.Now.Ticks - 621355968000000000) / 10000;
      return millis;
    }
  }

  /// <summary>
  /// Base of the expression tree. Offset, set on the root only, holds the code of the last operator
  /// applied while parsing; Flags bit 1 lets non-numeric operands be compared as text instead of
  /// failing.
  /// </summary>
  abstract class ExpressionNode
  {
    internal int Offset = -1;
    protected internal int Flags = 0;
    protected internal ExpressionNode(int flags)
    {
      Flags = flags;
    }
    public abstract int Position();
    protected internal abstract object Evaluate(string[] args);
    public static ExpressionNode Parse(string text)
    {
      ExpressionNode node = ParseTokens(text, 0);
      return node;
    }
    /// <summary>
    /// Operator-precedence parse: operand nodes on one stack, integer operator codes on another
    /// above a 100000 sentinel. A code's tens digit is its binding level, tighter when lower: **
    /// 2x, * / % \ 3x, + and binary - 4x, comparisons 5x, equality and matching 6x, then &amp;, ^,
    /// |, &amp;&amp; and ||. When ValueParser.dJ(text) holds, null is returned.
    /// </summary>
    public static ExpressionNode ParseTokens(string text, int flags)
    {
      if (ValueParser.dJ(text))
      {
        return null;
      }
      int lastOp = -1;
      OperandStack operands = new OperandStack();
      OperandStack operators = new OperandStack();
      operators.i(100000);
      ExpressionTokenizer tokenizer = new ExpressionTokenizer(text, flags);
      int op = 100000;
      int previous = -1;
      string token;
      try
      {
        while (!ValueParser.dJ(token = tokenizer.K()))
        {
          // Token type 2 becomes a ParameterNode, 3 a ConstantNode and 1 an operator; any other
          // type throws.
          switch (tokenizer.g())
          {
          case 2:
            operands.i(new ParameterNode(tokenizer.o(), token, flags));
            break;
          case 3:
            operands.i(new ConstantNode(tokenizer.o(), token, flags));
            break;
          case 1:
            // "-" becomes binary 42 after an operand (token type 2) or right after ")";
            // otherwise it becomes unary 11.
            op = GetOperatorCode(token, previous, op);
            // Pending operators of the same or tighter level are applied first, making binary
            // operators left-associative: "+" (41) gives limit 50 and applies codes 11 to 49.
            // Unary codes get limit 10, pop nothing and stack up. The code that stopped the loop
            // goes back under the new one.
            if (op > 10)
            {
              int limit = (op / 10 + 1) * 10;
              if (limit == 20)
              {
                limit = 10;
              }
              int top = -1;
              while ((top = PopInt(operators)) < limit && top > 10)
              {
                ApplyOperator(operands, top, flags);
              }
              operators.i(top);
              operators.i(op);
            }
            else if (op == 1)
            {
              // Code 1 is below 10, so it halts both popping loops and fences off what follows.
              operators.i(op);
            }
            else if (op == 2)
            {
              // Applies operators down to the nearest code of 10 or less, normally the matching
              // "(", which is then discarded.
              int top = -1;
              while ((top = PopInt(operators)) > 10)
              {
                lastOp = top;
                ApplyOperator(operands, top, flags);
              }
            }
            break;
          default:
            throw new ExpressionException(tokenizer.o(), "Unknown token: " + token + ".");
          }
          previous = tokenizer.g();
        }
        // "5 - 2 * 3" leaves 42 and 31 stacked; this applies * and then -, so one BinaryNode
        // remains with Offset 42.
        while ((op = PopInt(operators)) < 100000)
        {
          lastOp = op;
          ApplyOperator(operands, op, flags);
        }
      }
      catch (ExpressionException cxNow)
      {
        if (cxNow.m() == -1)
        {
          cxNow.s(tokenizer.o());
        }
        throw cxNow;
      }
      catch (System.Exception eNow)
      {
        throw new ExpressionException(tokenizer.o(), ValueParser.gJ(eNow));
      }
      // Exactly one node must remain; two operands with no operator between them leave two and
      // fail here.
      if (operands.R() != 1)
      {
        throw new ExpressionException(-1, "Invalid expression");
      }
      ExpressionNode cObject = (ExpressionNode)operands.Q();
      cObject.Offset = lastOp;
      return cObject;
    }
    /// <summary>
    /// A "#Error!" result throws with the node's position. With Flags bit 1 set a non-numeric
    /// result is returned as its text. A number from a root comparison, equality, match, !,
    /// &amp;&amp; or || becomes "true" above zero and "false" otherwise; other numbers go through
    /// ValueParser.dU.
    /// </summary>
    public string EvaluateAsString(string[] args)
    {
      object value = Evaluate(args);
      if (value.Equals("#Error!"))
      {
        throw new ExpressionException(Position(), "Unable to evaluate the expr. index: " + Position() + ".");
      }
      if (this.HasNumericFlag() && !IsNumber(value))
      {
        return value.ToString();
      }
      double number = ToNumber(value);
      if (IsNumber(value) && (Offset == 51 || Offset == 52 || Offset == 53 || Offset == 54 || Offset == 61 || Offset == 62 || Offset == 101 || Offset == 111 || Offset == 12 || Offset == 63 || Offset == 64))
      {
        return number > 0 ? "true" : "false";
      }
      return ValueParser.dU(number);
    }
    protected internal bool HasNumericFlag()
    {
      bool set = (Flags & 1) == 1;
      return set;
    }
    /// <summary>
    /// Entries are boxed ints, so each pushed value must be an int.
    /// </summary>
    private static int PopInt(OperandStack stack)
    {
      int value = (int)stack.Q();
      return value;
    }
    private static int GetOperatorCode(string token, int previousType, int previousOp)
    {
      int code;
      if (token.Equals("("))
      {
        code = 1;
      }
      else if (token.Equals(")"))
      {
        code = 2;
      }
      else if (token.Equals("-"))
      {
        code = (previousType == 2 || previousOp == 2) ? 42 : 11;
      }
      else if (token.Equals("!"))
      {
        code = 12;
      }
      else if (token.Equals("~"))
      {
        code = 13;
      }
      else if (token.Equals("**"))
      {
        code = 21;
      }
      else if (token.Equals("*"))
      {
        code = 31;
      }
      else if (token.Equals("/"))
      {
        code = 32;
      }
      else if (token.Equals("%"))
      {
        code = 33;
      }
      else if (token.Equals("\\"))
      {
        code = 34;
      }
      else if (token.Equals("+"))
      {
        code = 41;
      }
      else if (token.Equals("<"))
      {
        code = 51;
      }
      else if (token.Equals("<="))
      {
        code = 52;
      }
      else if (token.Equals(">="))
      {
        code = 53;
      }
      else if (token.Equals(">"))
      {
        code = 54;
      }
      else if (token.Equals("=="))
      {
        code = 61;
      }
      else if (token.Equals("!="))
      {
        code = 62;
      }
      else if (token.Equals("=~"))
      {
        code = 63;
      }
      else if (token.Equals("=#"))
      {
        code = 64;
      }
      else if (token.Equals("&"))
      {
        code = 71;
      }
      else if (token.Equals("^"))
      {
        code = 81;
      }
      else if (token.Equals("|"))
      {
        code = 91;
      }
      else if (token.Equals("&&"))
      {
        code = 101;
      }
      else if (token.Equals("||"))
      {
        code = 111;
      }
      else throw new ExpressionException(-1, "Cannot parse operator: " + token + ".");
      return code;
    }
    private static string GetOperatorText(int code)
    {
      switch (code)
      {
      case 1:
        return "(";
      case 2:
        return ")";
      case 11:
        return "-";
      case 12:
        return "!";
      case 13:
        return "~";
      case 21:
        return "**";
      case 31:
        return "*";
      case 32:
        return "/";
      case 33:
        return "%";
      case 34:
        return "\\";
      case 41:
        return "+";
      case 42:
        return "-";
      case 51:
        return "<";
      case 52:
        return "<=";
      case 53:
        return ">=";
      case 54:
        return ">";
      case 61:
        return "==";
      case 62:
        return "!=";
      case 63:
        return "=~";
      case 64:
        return "=#";
      case 71:
        return "&";
      case 81:
        return "^";
      case 91:
        return "|";
      case 101:
        return "&&";
      case 111:
        return "||";
      default:
        throw new ExpressionException(-1, "Unknown operator index.");
      }
    }
    /// <summary>
    /// The first node popped is the later operand. Codes 11, 12 and 13 wrap it in a UnaryNode;
    /// others pop the earlier operand too and pass both to BinaryNode, first-popped first. Either
    /// pop on an empty stack throws.
    /// </summary>
    private static void ApplyOperator(OperandStack operands, int op, int flags)
    {
      if (operands.R() < 1)
      {
        throw new ExpressionException(-1, "Missing operands for " + GetOperatorText(op) + ".");
      }
      ExpressionNode lObj = (ExpressionNode)operands.Q();
      if (op == 11 || op == 12 || op == 13)
      {
        operands.i(new UnaryNode(op, lObj, flags));
      }
      else
      {
        if (operands.R() < 1)
        {
          throw new ExpressionException(-1, "Missing operands for " + GetOperatorText(op) + ".");
        }
        ExpressionNode rObj = (ExpressionNode)operands.Q();
        operands.i(new BinaryNode(op, lObj, rObj, flags));
      }
    }
    /// <summary>
    /// Only boxed double and int count; token strings never do, and ToNumber gives NaN for them.
    /// </summary>
    protected internal static bool IsNumber(object value)
    {
      bool number = (value is double || value is int);
      return number;
    }
    protected internal static double ToNumber(object value)
    {
      if (value is double)
      {
        return (double)value;
      }
      if (value is int)
      {
        return Convert.ToDouble((int)value);
      }
      return double.NaN;
    }
  }

  sealed class ParameterNode : ExpressionNode
  {
    public ParameterNode(int position, string text, int flags)
            : base(flags)
    {
      this.position = position;
      value = text;
    }
    private string value;
    internal int position;
    protected internal override object Evaluate(string[] ax)
    {
      try
      {
        if (value.StartsWith("@p"))
        {
          string q = TextUtil.F(value, 2);
          int n = ValueParser.kS(q, -1) - 1;
          if (ax != null && ax.Length > 0 && n > -1)
          {
            return ValueParser.kD(ax[n], 0d);
          }

        }
        else
        {

          return ValueParser.kD(value, 0d);
        }

      }
      catch (System.Exception)
      {
        // IGNORE
      }
      throw new ExpressionException(position, "Unable to convert the value [" + value + "] to double.");
    }
    public override int Position()
    {
      int result = position;
      return result;
    }
  }

  /// <summary>
  /// Evaluates to its raw token text, so it only combines with other operands when Flags bit 1
  /// allows text comparison.
  /// </summary>
  sealed class ConstantNode : ExpressionNode
  {
    public ConstantNode(int position, string text, int flags)
            : base(flags)
    {
      this.position = position;
      value = text;
    }
    private string value;
    internal int position;
    protected internal override object Evaluate(string[] ax)
    {
      object result = value;
      return result;
    }
    public override int Position()
    {
      int result = position;
      return result;
    }
  }

  sealed class UnaryNode : ExpressionNode
  {
    public UnaryNode(int op, ExpressionNode operand, int flags)
            : base(flags)
    {
      this.op = op;
      this.operand = operand;
    }
    private int op;
    private ExpressionNode operand;
    /// <summary>
    /// Minus returns a double, "!" returns 1 for zero or less and 0 otherwise, and "~" truncates to
    /// int before complementing; a non-numeric operand gives "#Error!".
    /// </summary>
    protected internal override object Evaluate(string[] ax)
    {
      object c = operand.Evaluate(ax);
      if (IsNumber(c))
      {
        double d = ToNumber(c);
        switch (op)
        {
        case 11:
          return 0 - d;
        case 12:
          return d > 0 ? 0 : 1;
        case 13:
          int f = (int)d;
          return ~f;
        }

      }
      return "#Error!";
    }
    public override int Position()
    {
      int result = operand.Position();
      return result;
    }
  }

  /// <summary>
  /// ApplyOperator passes the later operand as right and the earlier as left, so in Evaluate c
  /// holds the later value and f the earlier.
  /// </summary>
  sealed class BinaryNode : ExpressionNode
  {
    public BinaryNode(int op, ExpressionNode right, ExpressionNode left, int flags)
            : base(flags)
    {
      this.right = right;
      this.left = left;
      this.op = op;
    }
    private int op;
    private ExpressionNode right;
    private ExpressionNode left;
    /// <summary>
    /// Both sides are evaluated first. If either is not a number, the result is "#Error!" unless
    /// Flags bit 1 is set; then numbers become text through ValueParser.dU and both sides are
    /// compared as strings.
    /// </summary>
    protected internal override object Evaluate(string[] ax)
    {
      object c = right.Evaluate(ax);
      object f = left.Evaluate(ax);
      if (!(IsNumber(c) && IsNumber(f)))
      {
        if (!this.HasNumericFlag())
          return "#Error!";
        return CompareStrings(IsNumber(c) ? ValueParser.dU(ToNumber(c)) : c.ToString(), IsNumber(f) ? ValueParser.dU(ToNumber(f)) : f.ToString());
      }
      return CompareNumbers(ToNumber(c), ToNumber(f));
    }
    /// <summary>
    /// d is the earlier operand, c the later: "+" joins earlier then later, and "&lt;" asks whether
    /// d sorts before c under culture-aware string.CompareTo. "=#" uses the later text as a regular
    /// expression searched anywhere in the earlier. Other codes give "#Error!".
    /// </summary>
    private object CompareStrings(string c, string d)
    {
      switch (op)
      {
      case 41:
        return d + c;
      case 51:
        return d.CompareTo(c) < 0 ? 1 : 0;
      case 52:
        return d.CompareTo(c) <= 0 ? 1 : 0;
      case 53:
        return d.CompareTo(c) >= 0 ? 1 : 0;
      case 54:
        return d.CompareTo(c) > 0 ? 1 : 0;
      case 61:
        return d.Equals(c) ? 1 : 0;
      case 62:
        return d.Equals(c) ? 0 : 1;
      case 63:
        return PatternMatcher.c(d, c) ? 1 : 0;
      case 64:
        return new Regex(c).Match(d).Success ? 1 : 0;
      // When ValueParser.km throws, ValueParser.dJ decides instead: && gives 1 only if dJ holds
      // for neither side, || gives 0 only if it holds for both.
      case 101:
        try
        {
          return ValueParser.km(d, false) && ValueParser.km(c, false) ? 1 : 0;
        }
        catch (System.Exception)
        {
          // IGNORE
        }
        return ValueParser.dJ(d) || ValueParser.dJ(c) ? 0 : 1;
      case 111:
        try
        {
          return ValueParser.km(d, false) || ValueParser.km(c, false) ? 1 : 0;
        }
        catch (System.Exception)
        {
          // IGNORE
        }
        return ValueParser.dJ(d) && ValueParser.dJ(c) ? 0 : 1;
      default:
        return "#Error!";
      }
    }
    /// <summary>
    /// d is the earlier value: "5 - 2" gives 3, and "7 \ 2" truncates 3.5 to 3. Comparisons and
    /// logic give int 1 or 0, with &amp;&amp; and || counting values above zero as true; bitwise
    /// operators truncate both sides to int.
    /// </summary>
    private object CompareNumbers(double c, double d)
    {
      switch (op)
      {
      case 21:
        return Math.Pow(d, c);
      case 31:
        return d * c;
      case 32:
        return d / c;
      case 33:
        return d % c;
      case 34:
        return (int)(d / c);
      case 41:
        return d + c;
      case 42:
        return d - c;
      case 51:
        return d < c ? 1 : 0;
      case 52:
        return d <= c ? 1 : 0;
      case 53:
        return d >= c ? 1 : 0;
      case 54:
        return d > c ? 1 : 0;
      case 61:
        return d == c ? 1 : 0;
      case 62:
        return d == c ? 0 : 1;
      case 71:
        int l = (int)c;
        int n = (int)d;
        return n & l;
      case 81:
        l = (int)c;
        n = (int)d;
        return n ^ l;
      case 91:
        l = (int)c;
        n = (int)d;
        return n | l;
      case 101:
        return (d > 0 && c > 0) ? 1 : 0;
      case 111:
        return (d > 0 || c > 0) ? 1 : 0;
      }
      return "#Error!";
    }
    /// <summary>
    /// The earlier operand's position, which EvaluateAsString puts in its error message.
    /// </summary>
    public override int Position()
    {
      int result = left.Position();
      return result;
    }
  }
}
