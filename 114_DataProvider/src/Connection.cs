/*
 * Turns streamed BSON replies into report rows and runs the connection and metadata calls around
 * them. Two BsonCallbacks feeders take push, token and pop events from a BsonReader. One rebuilds
 * each top-level document as a single extended-JSON string. The other maps fields onto row columns
 * through a PathNode tree and captures nested values as QueryNode trees, which
 * ExtendedJsonFormatter renders to text (JsonTreeSerializer writes such trees back as BSON).
 * Finished rows go to an IMessageQueue such as ResponseBuffer, BlockingByteChannel hands written
 * chunks to a reader under a monitor, MongoConnection2 opens, versions and authenticates a client,
 * and DatabaseProvider routes provider calls through connections held in a static registry.
 */
#region MongoDB Driver for SSRS Assemblies

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;

#endregion

namespace DataProvider
{
  #region Response Handler Classes

  /// <summary>
  /// Rebuilds each top-level BSON document as one extended-JSON text and enqueues it as a
  /// one-column row. The reader calls PushNode when an element starts, OnToken with a scalar's text
  /// and PopNode when the element ends; a null name marks the top-level document itself. Each open
  /// document or array gets a frame with its own buffer, and current is the buffer that names and
  /// scalars are written into.
  /// </summary>
  sealed class JsonValueWriter : ResponseFeeder, BsonCallbacks
  {
    /// <summary>
    /// Built with this instance as its callback target, so bytes given to Feed come back as
    /// PushNode, OnToken and PopNode calls.
    /// </summary>
    private readonly BsonReader reader;
    private readonly JsonValueWriter.FrameStack frames;
    /// <summary>
    /// Allocated anew for each top-level document, so a row already handed to batchTarget is not
    /// overwritten by the next document.
    /// </summary>
    private object[] row;
    private TextBuilder current;

    protected internal JsonValueWriter(ConnectionSettings settings, IMessageQueue queue)
      : base(settings, queue)
    {
      reader = new BsonReader(this);
      frames = new JsonValueWriter.FrameStack();
    }

    /// <summary>
    /// Nothing is returned here; all output is produced through the callbacks the reader makes.
    /// </summary>
    public override void Feed(byte[] buffer, int offset, int count)
    {
      reader.Read(buffer, offset, count);
    }

    /// <summary>
    /// Writes one scalar into current, choosing its form by the element type the reader reports.
    /// Strict mode uses the $-keyed format strings, the other mode uses WrapCall; an ObjectId token
    /// abc becomes { "$oid": "abc" } in strict mode and ObjectId("abc") otherwise. A type not
    /// listed in the switch writes nothing.
    /// </summary>
    public void OnToken(string value)
    {
      int type = reader.GetElementType();
      TextBuilder output = current;
      string text;
      object number;
      System.Exception error;
      int[] parts;
      int subtype;
      byte[] bytes;
      switch (type)
      {
        case 2:
        case 65535:
          output.tx(NameUtil.Tb(value, true));
          break;
        case 7:
          if (context.StrictMode) {
              output.tx(string.Format(ExtendedJsonFormatter.ObjectIdFormat, value));
          } else {
              output.tx(ExtendedJsonFormatter.WrapCall(ExtendedJsonFormatter.ObjectIdName, value, true));
          }
          break;
        case 18:
          if (context.StrictMode) {
              output.tx(string.Format(ExtendedJsonFormatter.NumberLongFormat, value));
          } else {
              output.tx(ExtendedJsonFormatter.WrapCall(ExtendedJsonFormatter.NumberLongName, value, true));
          }
          break;
        case 19:
          if (context.StrictMode) {
              output.tx(string.Format(ExtendedJsonFormatter.NumberDecimalFormat, value));
          } else {
              output.tx(ExtendedJsonFormatter.WrapCall(ExtendedJsonFormatter.NumberDecimalName, value, true));
          }
          break;
        // Strict mode puts the token text into $date unchanged, while the other form first passes
        // it through BsonTimeConverter.FormatIsoDate.
        case 9:
          if (context.StrictMode) {
              output.tx(string.Format(ExtendedJsonFormatter.IsoDateFormat, value));
          } else {
              text = BsonTimeConverter.FormatIsoDate(value);
              output.tx(ExtendedJsonFormatter.WrapCall(ExtendedJsonFormatter.IsoDateName, text, true));
          }
          break;
        // The token goes through ValueConverter.avf.C and SplitLong cuts the result into high and
        // low 32-bit halves; a value of 21474836483 gives 5 and 3, written as Timestamp(5, 3) in
        // the non-strict form.
        case 17:
          number = 0;
          try
          {
            number = ValueConverter.avf.C(value, 12, 255);
          }
          catch (System.Exception ex)
          {
            error = ex;
          }
          parts = ExtendedJsonFormatter.SplitLong((long)number);
          if (context.StrictMode) {
              output.tx(string.Format(ExtendedJsonFormatter.TimestampFormat, parts[0], parts[1]));
          } else {
              output.tx(ExtendedJsonFormatter.WrapCall(ExtendedJsonFormatter.TimestampName, "" + parts[0] + ", " + parts[1], false));
          }
          break;
        // The subtype comes from the reader. Subtype 4 keeps the token text as it is, and any
        // other subtype passes through NameUtil.aW with ISO-8859-1 and then NameUtil.AW. If that
        // throws, text stays empty.
        case 5:
          subtype = reader.GetSubtype();
          text = "";
          try
          {
            if (subtype == 4)
            {
              text = value;
            }
            else
            {
              bytes = NameUtil.aW(value, "ISO-8859-1");
              text = NameUtil.AW(bytes);
            }
          }
          catch (System.Exception ex)
          {
            error = ex;
          }
          if (context.StrictMode) {
              output.tx(string.Format(ExtendedJsonFormatter.BinaryFormat, text, subtype));
          } else {
              output.tx(ExtendedJsonFormatter.WrapCall(ExtendedJsonFormatter.BinDataName, "" + subtype + ", \"" + text + "\"", false));
          }
          break;
        // These types are written as the raw token text, with no wrapping in either mode.
        case 1:
        case 6:
        case 8:
        case 10:
        case 11:
        case 12:
        case 13:
        case 14:
        case 15:
        case 16:
        case 127:
        case 255:
          output.tx(value);
          break;
      }
    }

    /// <summary>
    /// Closes an element. For the top-level document the root buffer is wrapped in braces, stored
    /// in row[0] and enqueued. A nested document or array is wrapped in braces or brackets and
    /// appended to the parent's buffer, which becomes current again. A closing scalar changes no
    /// frame, because its text is already written. For {a: {b: 1}}, closing a puts {"b": 1} into
    /// the root buffer, and closing the root yields {"a": {"b": 1}}.
    /// </summary>
    public void PopNode(string name)
    {
      WriterFrame frame;
      int type;
      WriterFrame child, parent;
      if (null == name)
      {
        frame = frames.Pop();
        row[0] = "{" + frame.buffer.ToString() + "}";
        batchTarget.Enqueue(row);
        frame.buffer = null;
      }
      else
      {
        // Which wrapping applies depends on the reader still reporting the type of the element
        // being closed.
        type = reader.GetElementType();
        if (type == 3)
        {
          child = frames.Pop();
          parent = frames.Peek();
          parent.buffer.tx("{").tx(child.buffer.ToString()).tx("}");
          child.buffer = null;
          current = parent.buffer;
        }
        else
        {
          if (type == 4)
          {
            child = frames.Pop();
            parent = frames.Peek();
            parent.buffer.tx("[").tx(child.buffer.ToString()).tx("]");
            child.buffer = null;
            current = parent.buffer;
          }
        }
      }
    }

    public void OnMarker(int marker, string name)
    {
    }

    /// <summary>
    /// A null name starts a new row and a root frame. Otherwise a comma goes into current when
    /// current.f() is positive. The quoted name follows unless the parent frame is an array. A
    /// document or array then opens a new frame that becomes current. Type 10 writes null at once,
    /// and other scalars wait for OnToken.
    /// </summary>
    public void PushNode(string name, int type)
    {
      WriterFrame root, parent, frame;
      if (null == name)
      {
        row = new object[1];
        root = new WriterFrame();
        root.kind = type;
        frames.Push(root);
        current = root.buffer;
      }
      else
      {
        if (current.f() > 0)
        {
          current.tx(", ");
        }
        parent = frames.Peek();
        // Array items carry no names in the output, so an array of 1 and 2 is written as [1, 2].
        if (parent.kind != 4)
        {
          current.tx("\"").tx(name).tx("\"").tx(": ");
        }
        if (type == 3)
        {
          frame = new WriterFrame();
          frame.kind = type;
          frames.Push(frame);
          current = frame.buffer;
        }
        else
        {
          if (type == 4)
          {
            frame = new WriterFrame();
            frame.kind = type;
            frames.Push(frame);
            current = frame.buffer;
          }
          else
          {
            if (type == 10)
            {
              current.tx("null");
            }
          }
        }
      }
    }

    /// <summary>
    /// Last-in-first-out stack over a LinkedList. Peek and Pop read items.Last, which is null on an
    /// empty list, so both throw when nothing has been pushed.
    /// </summary>
    sealed class FrameStack
    {
      private LinkedList<WriterFrame> items;

      public FrameStack()
      {
        items = new LinkedList<WriterFrame>();
      }

      public WriterFrame Peek()
      {
        WriterFrame top = items.Last.Value;
        return top;
      }

      public WriterFrame Pop()
      {
        WriterFrame top = items.Last.Value;
        items.RemoveLast();
        WriterFrame result = top;
        return result;
      }

      public void Push(WriterFrame frame)
      {
        items.AddLast(frame);
      }
    }

    /// <summary>
    /// kind is the element type that opened the frame. PushNode reads it on the parent frame to
    /// decide whether member names are written.
    /// </summary>
    sealed class WriterFrame
    {
      public int kind;
      public TextBuilder buffer = new TextBuilder();
    }
  }

  /// <summary>
  /// Maps each top-level BSON document onto a row whose slots are given by a PathNode tree.
  /// currentPath follows the reader down the tree by member name and is null for a field the tree
  /// lacks. pathStack keeps the path of each open document or array, so the walk can resume when
  /// one closes. A document or array at a leaf path is captured as a QueryNode tree and rendered to
  /// extended JSON for that column; a scalar leaf takes the last token's text.
  /// </summary>
  sealed class ResultTreeBuilder : ResponseFeeder, BsonCallbacks
  {
    /// <summary>
    /// Non-null only while a subtree is being captured. Each pushed element becomes its child and
    /// then the new current node.
    /// </summary>
    private QueryNode currentNode;
    private object[] row;
    /// <summary>
    /// Text of the most recent token, stored in a scalar leaf's slot when that element closes.
    /// </summary>
    private string lastValue;
    private PathNode currentPath;
    private readonly ColumnConverter columns;
    private readonly ResultTreeBuilder.ContextStack pathStack;
    private readonly BsonReader reader;
    private readonly PathNode rootPath;

    protected internal ResultTreeBuilder(ConnectionSettings settings, IMessageQueue queue, PathNode root)
      : base(settings, queue)
    {
      pathStack = new ResultTreeBuilder.ContextStack();
      // In this class it is used only to size each row through columns.Y().
      columns = root.ToDictionary();
      reader = new BsonReader(this);
      rootPath = root;
    }

    public override void Feed(byte[] buffer, int offset, int count)
    {
      reader.Read(buffer, offset, count);
    }

    public void OnMarker(int marker, string name)
    {
    }

    /// <summary>
    /// Stores the token on the node just pushed when a capture is running. Binary nodes (Offset 5)
    /// also keep the reader's subtype in Kind, and ExtendedJsonFormatter reads it back from there.
    /// </summary>
    public void OnToken(string value)
    {
      lastValue = value;
      if (currentNode != null)
      {
        currentNode.Text = value;
        if (currentNode.Offset == 5)
        {
          currentNode.Kind = reader.GetSubtype();
        }
      }
    }

    /// <summary>
    /// Runs three steps: it moves the capture node up to its parent, fills the slot if currentPath
    /// is a leaf, and then moves currentPath back up. If the leaf has a captured tree, the tree's
    /// first child, which is the element itself, is rendered with the context's strict and date
    /// settings, and the capture ends. Otherwise the slot gets lastValue.
    /// </summary>
    public void PopNode(string name)
    {
      QueryNode first;
      ExtendedJsonFormatter formatter;
      int type;
      if (currentNode != null)
      {
        currentNode = currentNode.Parent;
      }
      if (currentPath != null && currentPath.IsLeaf)
      {
        if (currentNode != null && currentNode.Children.G() > 0)
        {
          first = currentNode.Children.iJ(0);
          formatter = new ExtendedJsonFormatter(context.StrictMode, context.SerializeDateTimeAsUnixTs);
          formatter.Render(first);
          row[currentPath.Index] = formatter.GetResult();
          currentNode = null;
        }
        else
        {
          row[currentPath.Index] = lastValue;
        }
      }
      // A closing document or array pops the path it pushed and continues from that path's parent,
      // while a closing scalar moves to its own parent. If either leaves currentPath null, as for
      // an unmapped field, the top of pathStack takes its place.
      if (name != null)
      {
        type = reader.GetElementType();
        if (type == 3 || type == 4)
        {
          currentPath = pathStack.Pop();
          if (currentPath != null)
          {
            currentPath = currentPath.Parent;
          }
        }
        else
        {
          if (currentPath != null)
          {
            currentPath = currentPath.Parent;
          }
        }
        if (currentPath == null)
        {
          currentPath = pathStack.Peek();
        }
      }
      else
      {
        // A null name closes the top-level document, and the filled row is enqueued. Any exception
        // thrown by Enqueue is caught and ignored.
        if (batchTarget != null)
        {
          try
          {
            batchTarget.Enqueue(row);
          }
          catch (System.Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// A null name starts a new row and resets the walk to rootPath. A named element moves
    /// currentPath to the matching child. A document or array pushes that path, and a new capture
    /// root is made when the path is a leaf. While capturing, every pushed element, the container
    /// included, is added as a child with its type in Offset. For an array leaf holding 1 and 2,
    /// the root gets one array child, and that child has two children.
    /// </summary>
    public void PushNode(string name, int type)
    {
      QueryNode root, node;
      if (name == null)
      {
        row = new object[columns.Y()];
        currentPath = rootPath;
        pathStack.Push(currentPath);
      }
      else
      {
        if (currentPath != null)
        {
          currentPath = currentPath.FindChild(name);
        }
        if (type == 3 || type == 4)
        {
          if (currentPath != null && currentPath.IsLeaf)
          {
            root = new QueryNode();
            currentNode = root;
          }
          pathStack.Push(currentPath);
        }
      }
      if (currentNode != null)
      {
        node = new QueryNode();
        node.Offset = type;
        node.Name = name;
        node.Parent = currentNode;
        currentNode.Children.Add(node);
        currentNode = node;
      }
    }

    /// <summary>
    /// Same LinkedList-backed stack as FrameStack, holding PathNode entries, which may be null for
    /// unmapped containers. Peek and Pop throw when it is empty.
    /// </summary>
    sealed class ContextStack
    {
      private LinkedList<PathNode> items;

      public ContextStack()
      {
        items = new LinkedList<PathNode>();
      }

      public PathNode Peek()
      {
        PathNode top = items.Last.Value;
        return top;
      }

      public PathNode Pop()
      {
        PathNode top = items.Last.Value;
        items.RemoveLast();
        PathNode result = top;
        return result;
      }

      public void Push(PathNode node)
      {
        items.AddLast(node);
      }
    }
  }

  /// <summary>
  /// Renders a captured QueryNode tree as extended-JSON text, either in the strict $-keyed form or
  /// in the shell-call form. It also supplies the format strings, call names and helpers that
  /// JsonValueWriter uses. Render must run before GetResult; until then result is null.
  /// </summary>
  internal sealed class ExtendedJsonFormatter : ValueFormatterBase
  {
    private readonly bool strict;
    private string result;
    private bool dateAsUnixTs = false;

    protected internal ExtendedJsonFormatter(bool strictMode, bool serializeDateAsUnixTs)
    {
      strict = strictMode;
      dateAsUnixTs = serializeDateAsUnixTs;
    }

    /// <summary>
    /// The top node is rendered with quote false, while members and array items below it get true,
    /// so the flag given to NameUtil.Tb differs only for a string at the top.
    /// </summary>
    public void Render(QueryNode node)
    {
      TextBuilder output = new TextBuilder();
      AppendValue(output, node, false);
      result = output.ToString();
    }

    public object GetResult()
    {
      object value = result;
      return value;
    }

    /// <summary>
    /// A null node writes nothing. A named node gets "name": before its value.
    /// </summary>
    private void AppendMember(TextBuilder output, QueryNode node)
    {
      if (null == node)
      {
        return;
      }
      if (node.Name != null)
      {
        output.tx("\"").tx(node.Name).tx("\"").tx(": ");
      }
      AppendValue(output, node, true);
    }

    private void AppendValue(TextBuilder output, QueryNode node, bool quote)
    {
      long ticks;
      System.Exception error;
      string text;
      object number;
      int[] parts;
      int subtype;
      string data;
      byte[] bytes;
      TextBuilder members;
      int index;
      TextBuilder items;
      // Picks the output by node.Offset, which holds the element type captured by
      // ResultTreeBuilder. A type not listed appends nothing.
      switch (node.Offset)
      {
        case 2:
        case 65535:
          output.tx(NameUtil.Tb(node.Text, quote));
          break;
        case 7:
          if (strict) {
              output.tx(string.Format(ObjectIdFormat, node.Text));
          } else {
              output.tx(WrapCall(ObjectIdName, node.Text, true));
          }
          break;
        case 18:
          if (strict) {
              output.tx(string.Format(NumberLongFormat, node.Text));
          } else {
              output.tx(WrapCall(NumberLongName, node.Text, true));
          }
          break;
        case 19:
          if (strict) {
              output.tx(string.Format(NumberDecimalFormat, node.Text));
          } else {
              output.tx(WrapCall(NumberDecimalName, node.Text, true));
          }
          break;
        // When dateAsUnixTs and strict are both set, the stored text goes into $date unchanged.
        // Otherwise the text goes through ValueConverter.avf.C to a long, which stays 0 if that
        // throws, and FormatIsoDate makes the ISO text. Strict output puts a negative value into
        // $date as the number. A non-negative value in strict mode, and every value in the other
        // mode, uses the ISO text.
        case 9:
          if (dateAsUnixTs && strict) {
              output.tx(string.Format(IsoDateFormat, node.Text));
          } else {
              ticks = 0L;
              try
              {
                ticks = (long)ValueConverter.avf.C(node.Text, 12, 255);
              }
              catch (System.Exception ex)
              {
                error = ex;
              }
              text = BsonTimeConverter.FormatIsoDate(ticks);
              if (strict) {
                  if (ticks < 0) {
                      output.tx(string.Format(IsoDateFormat, ticks));
                  } else {
                      output.tx(string.Format(IsoDateFormat, text));
                  }
              } else {
                  output.tx(WrapCall(IsoDateName, text, true));
              }
          }
          break;
        case 17:
          number = 0;
          try
          {
            number = ValueConverter.avf.C(node.Text, 12, 255);
          }
          catch (System.Exception ex)
          {
            error = ex;
          }
          parts = SplitLong((long)number);
          if (strict) {
              output.tx(string.Format(TimestampFormat, parts[0], parts[1]));
          } else {
              output.tx(WrapCall(TimestampName, "" + parts[0] + ", " + parts[1], false));
          }
          break;
        // Uses the subtype that OnToken stored in Kind. Subtype 4 keeps the text as it is, and
        // other subtypes pass through NameUtil.aW and NameUtil.AW, leaving an empty string if that
        // throws.
        case 5:
          subtype = node.Kind;
          data = "";
          try
          {
            if (subtype == 4)
            {
              data = node.Text;
            }
            else
            {
              bytes = NameUtil.aW(node.Text, "ISO-8859-1");
              data = NameUtil.AW(bytes);
            }
          }
          catch (System.Exception ex)
          {
            error = ex;
          }
          if (strict) {
              output.tx(string.Format(BinaryFormat, data, subtype));
          } else {
              output.tx(WrapCall(BinDataName, "" + subtype + ", \"" + data + "\"", false));
          }
          break;
        case 1:
        case 6:
        case 8:
        case 10:
        case 11:
        case 12:
        case 13:
        case 14:
        case 15:
        case 16:
        case 127:
        case 255:
          output.tx(node.Text);
          break;
        // Members are gathered in a separate builder, so the separator test sees only this
        // object's members. The result is then wrapped in braces.
        case 3:
          members = new TextBuilder();
          index = 0;
          while (index < node.Children.G())
          {
            if (members.f() > 0)
            {
              members.tx(", ");
            }
            AppendMember(members, node.Children.iJ(index));
            index++;
          }
          output.tx("{").tx(members.ToString()).tx("}");
          break;
        // Items go through AppendValue rather than AppendMember, so element names are dropped and
        // only the values appear between the brackets.
        case 4:
          items = new TextBuilder();
          index = 0;
          while (index < node.Children.G())
          {
            if (items.f() > 0)
            {
              items.tx(", ");
            }
            AppendValue(items, node.Children.iJ(index), true);
            index++;
          }
          output.tx("[").tx(items.ToString()).tx("]");
          break;
      }
    }

    /// <summary>
    /// With quoted set to true, WrapCall("ObjectId", "abc", true) gives ObjectId("abc"). With false
    /// the argument is inserted bare, as in Timestamp(5, 3).
    /// </summary>
    public static string WrapCall(string function, string argument, bool quoted)
    {
      TextBuilder output = new TextBuilder();
      string text;
      if (quoted)
      {
        output.tx(function).tx("(\"").tx(argument).tx("\")");
      }
      else
      {
        output.tx(function).tx("(").tx(argument).tx(")");
      }
      text = output.ToString();
      return text;
    }

    /// <summary>
    /// Index 0 holds the high 32 bits and index 1 the low 32 bits. For 21474836483, which is 5 *
    /// 4294967296 + 3, the result is [5, 3]. Each half is masked and then cast, so in an unchecked
    /// context a half with its top bit set comes out negative; a low half of 4294967295 gives -1.
    /// </summary>
    public static int[] SplitLong(long value)
    {
      int high = (int)(value >> 32 & 4294967295L);
      int low = (int)(value & 4294967295L);
      int[] result;
      int[] parts = new int[2];
      parts[0] = high;
      parts[1] = low;
      result = parts;
      return result;
    }

    /// <summary>
    /// Call names used by WrapCall for the non-strict form.
    /// </summary>
    public static String ObjectIdName = "ObjectId";
    public static String IsoDateName = "ISODate";
    public static String TimestampName = "Timestamp";
    public static String NumberLongName = "NumberLong";
    public static String NumberIntName = "NumberInt";
    public static String BinDataName = "BinData";
    public static String NumberDecimalName = "NumberDecimal";
    /// <summary>
    /// Composite format strings for the strict form, in which doubled braces are literal braces.
    /// ObjectIdFormat with abc yields { "$oid": "abc" }, and TimestampFormat with 5 and 3 yields {
    /// "$timestamp": { "t": 5, "i": 3} }.
    /// </summary>
    public static String ObjectIdFormat = "{{ \"$oid\": \"{0}\" }}";
    public static String IsoDateFormat = "{{ \"$date\": \"{0}\" }}";
    public static String TimestampFormat = "{{ \"$timestamp\": {{ \"t\": {0}, \"i\": {1}}} }}";
    public static String NumberLongFormat = "{{ \"$numberLong\": \"{0}\" }}";
    public static String BinaryFormat = "{{ \"$binary\": \"{0}\", \"$type\": \"{1}\" }}";
    public static String NumberDecimalFormat = "{{ \"$numberDecimal\": \"{0}\" }}";
  }

  /// <summary>
  /// Writes a QueryNode tree as BSON through a BsonDocumentWriter. Without a writer, Render creates
  /// one and frames the tree as a whole document. With a writer supplied, the nodes are appended to
  /// it and the caller does the framing. GetResult returns writer.ToBytes(), so it needs a writer,
  /// either supplied or made by Render.
  /// </summary>
  internal sealed class JsonTreeSerializer : ValueFormatterBase
  {
    private BsonDocumentWriter writer;

    protected internal JsonTreeSerializer()
        : this((BsonDocumentWriter)null)
    {
    }

    protected internal JsonTreeSerializer(BsonDocumentWriter documentWriter)
    {
      writer = documentWriter;
    }

    public void Render(QueryNode node)
    {
      if (null == writer)
      {
        writer = new BsonDocumentWriter(null);
        writer.BeginDocument();
        WriteNode(node, writer);
        writer.EndDocument();
      }
      else
      {
        WriteNode(node, writer);
      }
    }

    public object GetResult()
    {
      object bytes = writer.ToBytes();
      return bytes;
    }

    /// <summary>
    /// A named document or array opens an element of its type, writes its children recursively and
    /// closes the element. A nameless one, such as the top node, writes only its children. The
    /// listed scalar types become an element holding node.Text, type 10 becomes an element with no
    /// value, and any other type is skipped.
    /// </summary>
    private static void WriteNode(QueryNode node, BsonDocumentWriter output)
    {
      int index;
      QueryNode child;
      switch (node.Offset)
      {
        case 3:
        case 4:
          if (null != node.Name)
          {
            output.BeginElement(node.Name, node.Offset);
          }
          index = 0;
          while (index < node.Children.G())
          {
            child = node.Children.iJ(index);
            WriteNode(child, output);
            index++;
          }
          if (null != node.Name)
          {
            output.EndElement();
          }
          break;
        case 1:
        case 2:
        case 8:
        case 9:
        case 16:
        case 18:
          output.BeginElement(node.Name, node.Offset);
          output.SetValue(node.Text);
          output.EndElement();
          break;
        case 5:
          output.BeginElement(node.Name, node.Offset);
          output.SetValue(node.Text);
          output.EndElement();
          break;
        case 7:
          output.BeginElement(node.Name, node.Offset);
          output.SetValue(node.Text);
          output.EndElement();
          break;
        case 10:
          output.BeginElement(node.Name, node.Offset);
          output.EndElement();
          break;
      }
    }
  }

  /// <summary>
  /// Shared state for byte channels that one side writes and another reads. syncLock guards the
  /// counters, totalBytes counts the bytes written, position is the index of the last byte read (-1
  /// before any read) and readLimit is the byte count at which reads report the end.
  /// </summary>
  abstract class BufferedChannel
  {
    protected internal int readLimit;
    protected internal readonly object syncLock = new object();
    protected internal int totalBytes;
    protected internal int position;

    protected internal BufferedChannel()
    {
      totalBytes = 0;
      readLimit = 0;
      position = -1;
    }

    public abstract int Write(byte[] p0);

    public void SetReadLimit(int limit)
    {
      readLimit = limit;
    }

    public abstract int Read(byte[] p0);

    /// <summary>
    /// Mode 0 gives a BlockingByteChannel, and any other value gives a BufferStream.
    /// </summary>
    public static BufferedChannel Create(int mode)
    {
      BufferedChannel channel;
      if (0 == mode)
      {
        channel = new BlockingByteChannel();
      }
      else
      {
        channel = new BufferStream();
      }
      return channel;
    }

    /// <summary>
    /// Monitor.Wait gives up the lock while waiting and takes it back before returning. It throws
    /// SynchronizationLockException unless the caller holds target's lock, so both helpers must be
    /// called inside a lock on that object.
    /// </summary>
    protected internal static void WaitOn(object target, int timeout)
    {
        System.Threading.Monitor.Wait(target, timeout);
    }

    protected internal static void NotifyAll(object target)
    {
        System.Threading.Monitor.PulseAll(target);
    }
  }

  /// <summary>
  /// Keeps each written array as one chunk and hands the chunks to the reader one per Read call, in
  /// the order they were written.
  /// </summary>
  sealed class BlockingByteChannel : BufferedChannel
  {
    /// <summary>
    /// Chunks stay in the list after they are read. readIndex is the index of the last chunk
    /// returned, or -1 before the first.
    /// </summary>
    private ItemList<byte[]> chunks;
    private int chunkCount;
    private int readIndex;

    public BlockingByteChannel()
    {
      chunks = new ItemList<byte[]>();
      readIndex = -1;
      chunkCount = 0;
    }

    /// <summary>
    /// Appends the array as a chunk under the lock, adds its length to totalBytes and wakes any
    /// reader waiting in Read. The return value is the full length.
    /// </summary>
    public override int Write(byte[] buffer)
    {
      int written;
      object lockObject;
      Monitor.Enter(lockObject = syncLock);
      try
      {
        chunks.Add(buffer);
        totalBytes += buffer.Length;
        chunkCount++;
        BufferedChannel.NotifyAll(syncLock);
      }
      finally
      {
        Monitor.Exit(lockObject);
      }
      written = buffer.Length;
      return written;
    }

    /// <summary>
    /// Returns -1 once the bytes read reach readLimit and at least one chunk exists. With readLimit
    /// 100 and chunks of 60 and 40, the reads return 60 and then 40, leaving position at 99, and a
    /// third read returns -1. The chunkCount test keeps a readLimit of 0 from ending the stream
    /// before anything is written. When no unread chunk is present, Read waits once, for up to
    /// 10000 ms.
    /// </summary>
    public override int Read(byte[] buffer)
    {
      byte[] chunk;
      int length, result;
      object lockObject;
      Monitor.Enter(lockObject = syncLock);
      try
      {
        if (position + 1 >= readLimit && chunkCount > 0)
        {
          result = -1;
        }
        else
        {
          if (readIndex + 1 >= chunkCount)
          {
            BufferedChannel.WaitOn(syncLock, 10000);
          }
          if (readIndex + 1 >= chunkCount)
          {
            // No chunk arrived within the wait: feed loops read again on 0, a header read fails.
            result = 0;
          }
          else
          {
            chunk = chunks.iJ(readIndex + 1);
            Clock.n(chunk, 0, buffer, 0, chunk.Length);
            position += chunk.Length;
            readIndex++;
            length = chunk.Length;
            result = length;
          }
        }
      }
      finally
      {
        Monitor.Exit(lockObject);
      }
      return result;
    }
  }

  /// <summary>
  /// Keeps every enqueued row in memory in arrival order until ClearAll. Enqueue always returns
  /// false.
  /// </summary>
  sealed class ResponseBuffer : IMessageQueue
  {
    private readonly ItemList<object[]> messages;

    public ResponseBuffer()
    {
      messages = new ItemList<object[]>();
    }

    public bool Enqueue(object[] message)
    {
      messages.Add(message);
      bool full = false;
      return full;
    }

    /// <summary>
    /// index is a zero-based position in arrival order.
    /// </summary>
    public object[] GetMessage(int index)
    {
      object[] message = messages.iJ(index);
      return message;
    }

    public int GetCount()
    {
      int count = messages.G();
      return count;
    }

    public void ClearAll()
    {
      messages.Clear();
    }
  }

  /// <summary>
  /// Holds the four integer header fields of a reply. Only the request id and the operation code
  /// have getters here.
  /// </summary>
  class WireHeader
  {
    private int requestId;
    private int responseTo;
    private int opCode;
    private int responseFlags;

    public WireHeader(int request, int response, int operation, int flags)
    {
      requestId = request;
      responseTo = response;
      opCode = operation;
      responseFlags = flags;
    }

    public int GetRequestId()
    {
      int value = requestId;
      return value;
    }

    public int GetOpCode()
    {
      int value = opCode;
      return value;
    }
  }

  /// <summary>
  /// Wraps one ClientConnection together with its settings, a request-id counter and the databases
  /// already logged into. Open must run first: it configures and connects the client, attaches the
  /// ReplyAssembler and queries the server version. That version is written into the
  /// ConnectionSettings passed in, where Authenticate later reads it.
  /// </summary>
  sealed class MongoConnection2 : LogWriter
  {
    /// <summary>
    /// Names recorded after a successful login. A later Authenticate for any of them returns
    /// without contacting the server.
    /// </summary>
    private ItemList<string> authenticatedDatabases;
    private ClientConnection client;
    private ILogger logger;
    private int requestCounter;
    private readonly ReplyAssembler replyAssembler;
    private readonly ConnectionSettings settings;
    private bool isOpen;
    private readonly string connectionName;

    public MongoConnection2(ILogger log, ConnectionSettings connectionSettings, string name)
    {
      settings = connectionSettings;
      authenticatedDatabases = new ItemList<string>();
      requestCounter = 0;
      replyAssembler = new ReplyAssembler();
      isOpen = false;
      connectionName = name;
      logger = log;
    }

    /// <summary>
    /// Builds a new client from Server and Port on every call and hands it the other settings. The
    /// client certificate is passed only when NameUtil.qp is false for SslClientCert, and
    /// "AUTOMATIC" or "NONE" goes to client.W according to UseSsl.
    /// </summary>
    private void ConfigureClient()
    {
      client = new ClientConnection(settings.Server, settings.Port);
      client.X(false);
      client.l(settings.Timeout);
      if (settings.UseSsl)
      {
        if (!NameUtil.qp(settings.SslClientCert))
        {
          client.j(settings.SslClientCertType, settings.SslClientCert, settings.SslClientCertPassword, settings.SslClientCertSubject);
        }
        client.B(settings.SslServerCert);
        client.W("AUTOMATIC");
      }
      else
      {
        client.W("NONE");
      }
      if (!NameUtil.qp(settings.FirewallServer))
      {
        client.r(settings.FirewallServer);
        client.j(settings.FirewallPort);
        if (!NameUtil.qp(settings.FirewallUser))
        {
          client.q(settings.FirewallUser);
          client.H(settings.FirewallPassword);
        }
        // The firewall type is matched against none, tunnel, socks4 and socks5, which reach
        // client.z as 0 to 3 in that order. Any other value leaves client.z uncalled.
        string firewallType = settings.FirewallType;
        if (ColumnDefinitionBuilder.W(firewallType, "none"))
        {
          client.z(0);
        }
        else
        {
          if (ColumnDefinitionBuilder.W(firewallType, "tunnel"))
          {
            client.z(1);
          }
          else
          {
            if (ColumnDefinitionBuilder.W(firewallType, "socks4"))
            {
              client.z(2);
            }
            else
            {
              if (ColumnDefinitionBuilder.W(firewallType, "socks5"))
              {
                client.z(3);
              }
            }
          }
        }
      }
      client.T(connectionName);
      client.o(logger);
    }

    /// <summary>
    /// If the client.s() check fails, client.mP(true) is called and the check is made once more; a
    /// second failure throws. isOpen is set only after LoadServerVersion returns, so an exception
    /// from it leaves IsOpen false.
    /// </summary>
    public void Open()
    {
      ConfigureClient();
      if (!client.s())
      {
        client.mP(true);
        if (!client.s())
        {
          throw Messages.CreateError("open", "The connection fails.", new object[0]);
        }
      }
      client.Y(replyAssembler);
      LoadServerVersion();
      isOpen = true;
    }

    /// <summary>
    /// A null client, as before Open, is skipped, and isOpen is cleared in either case.
    /// </summary>
    public void Close()
    {
      if (client != null)
      {
        client.M();
      }
      isOpen = false;
    }

    public bool IsOpen()
    {
      bool open = isOpen;
      return open;
    }

    public void Log(string message, int level)
    {
      string source = "Connection: " + connectionName;
      if (logger != null)
      {
        logger.Fd(level, source, message);
      }
    }

    /// <summary>
    /// Returns the counter's value from before the increment and resets the counter to 0 when it
    /// reaches int.MaxValue. Ids therefore run 0, 1, up to int.MaxValue - 1 and then start over;
    /// int.MaxValue itself is never returned.
    /// </summary>
    public int NextRequestId()
    {
      int id, result, previous;
      previous = requestCounter;
      requestCounter = previous + 1;
      id = previous;
      if (requestCounter == int.MaxValue)
      {
        requestCounter = 0;
      }
      result = id;
      return result;
    }

    public void Send(byte[] message)
    {
      client.E(message);
    }

    public ReplyAssembler GetContext()
    {
      ReplyAssembler assembler = replyAssembler;
      return assembler;
    }

    /// <summary>
    /// Targets settings.AuthDatabase. It uses settings.Database instead when NameUtil.qp holds for
    /// AuthDatabase, and the admin database when it also holds for that result. The info command's
    /// reply goes through a SingleRowBuilder with a path on version, and exchange.PJ(0) provides
    /// the string passed to ServerVersion.
    /// </summary>
    private void LoadServerVersion()
    {
      string database;
      byte[] command;
      ConnectionInfo info;
      PathNode path;
      CommandExchange exchange;
      string version;
      if (NameUtil.qp(settings.AuthDatabase))
      {
        database = settings.Database;
      }
      else
      {
        database = settings.AuthDatabase;
      }
      if (NameUtil.qp(database))
      {
        database = MessageFactory.AdminDatabase;
      }
      command = MessageFactory.BuildInfoCommand();
      info = new ConnectionInfo(database, MessageFactory.CommandCollection, settings.SlaveOk);
      info.receivedCount = -1;
      path = PathNode.ParseDotted("version", "version");
      info.pendingBytes = command;
      exchange = new CommandExchange(this, info, new SingleRowBuilder(settings, path));
      exchange.xO();
      version = (string)exchange.PJ(0);
      // Authenticate compares this version's Major with that of ServerVersion.Version3.
      settings.MinServerVersion = new ServerVersion(version);
      exchange.xV();
    }

    /// <summary>
    /// Linear scan that compares each recorded name with database through NameUtil.TF.
    /// </summary>
    private bool IsAuthenticated(string database)
    {
      bool found = false;
      for (int index = 0; index < authenticatedDatabases.G(); index++)
      {
        if (NameUtil.TF(authenticatedDatabases.iJ(index), database))
        {
          found = true;
          break;
        }
      }
      return found;
    }

    /// <summary>
    /// Returns early when NameUtil.qp holds for settings.User, or when the requested database or
    /// the configured auth database is already recorded. The login runs against
    /// settings.AuthDatabase when it is set, and against the requested database otherwise.
    /// </summary>
    public void Authenticate(string database)
    {
      string authDatabase;
      bool authenticated;
      TextBuilder details;
      SaslAuthenticator authenticator;
      if (NameUtil.qp(settings.User))
      {
        return;
      }
      if (IsAuthenticated(database))
      {
        return;
      }
      if (NameUtil.qp(settings.AuthDatabase))
      {
        authDatabase = database;
      }
      else
      {
        authDatabase = settings.AuthDatabase;
        if (IsAuthenticated(authDatabase))
        {
          return;
        }
      }
      authenticated = false;
      details = new TextBuilder();
      // A mechanism set in the settings other than NONE is used as given. Otherwise a server whose
      // major version is at least Version3's is tried first with SCRAM-SHA-1 and then, if that
      // fails, with MONGODB-CR; an older server gets MONGODB-CR only. Both attempts write into the
      // same details builder.
      if (!NameUtil.qp(settings.AuthMechanism) && !NameUtil.TF("NONE", settings.AuthMechanism))
      {
        authenticator = SaslAuthenticator.Create(this, settings.AuthMechanism);
      }
      else
      {
        if (settings.MinServerVersion.Major >= ServerVersion.Version3.Major)
        {
          authenticator = SaslAuthenticator.Create(this, "SCRAM-SHA-1");
          authenticated = authenticator.Authenticate(authDatabase, details);
          if (!authenticated)
          {
            authenticator = SaslAuthenticator.Create(this, "MONGODB-CR");
          }
        }
        else
        {
          authenticator = SaslAuthenticator.Create(this, "MONGODB-CR");
        }
      }
      // Runs the chosen mechanism, unless the SCRAM-SHA-1 attempt has already succeeded.
      if (!authenticated)
      {
        authenticated = authenticator.Authenticate(authDatabase, details);
      }
      // Only the auth database name is recorded. With AuthDatabase admin, Authenticate("sales")
      // logs in against admin and records it, so a later Authenticate("reports") returns at the
      // second IsAuthenticated check with no new login.
      if (authenticated)
      {
        authenticatedDatabases.Add(authDatabase);
      }
      else
      {
        // The details are logged at level 0, and the error names the requested database, not the
        // auth database.
        Log(details.ToString(), 0);
        string source = "authDatabase";
        string message = "Failed to authenticate database '{0}', {1}.";
        object[] arguments = new object[2];
        arguments[0] = database;
        arguments[1] = details.ToString();
        throw Messages.CreateError(source, message, arguments);
      }
    }

    public ConnectionSettings GetSettings()
    {
      ConnectionSettings current = settings;
      return current;
    }
  }
  #endregion

  #region Private Classes

  /// <summary>
  /// Serves provider calls for one data source. Most metadata calls replace a null catalog with the
  /// data source name and, when NameUtil.qp holds, the schema with settings.Database. They then
  /// take the MongoConnection2 for connectionKey from the static registry, authenticate for the
  /// schema and delegate to a SchemaReader.
  /// </summary>
  class DatabaseProvider : ProviderBase
  {
    private IDataSource dataSource;
    private ConnectionSettings settings;
    private string connectionKey;

    /// <summary>
    /// Static, so one registry serves every DatabaseProvider, with entries looked up by
    /// connectionKey.
    /// </summary>
    private static ServerRegistry servers = new ServerRegistry();

    /// <summary>
    /// Loads the settings and registers the source under its _userconnection setting.
    /// base.Initialize runs only when the source is a MongoConnection.
    /// </summary>
    public override void Initialize(IDataSource source)
    {
      this.dataSource = source;
      settings = ConnectionSettings.Load(this.dataSource);
      connectionKey = dataSource.GetSetting("_userconnection");
      servers.EnsureServer(connectionKey, source);
      if (source is MongoConnection)
      {
        base.Initialize(source);
      }
    }

    public override string[] GetDatabaseNames()
    {
      string[] names = ((MongoConnection) dataSource).GetCatalogNames();
      return names;
    }

    /// <summary>
    /// When settings.Database is set, the result is that one database and no request is sent.
    /// Otherwise the list is read after logging into the admin database.
    /// </summary>
    public override SchemaInfo[] GetCollections(string catalog)
    {
      SchemaInfo schema;
      MongoConnection2 connection;
      SchemaReader reader;
      SchemaInfo[] result;
      if (catalog == null)
      {
        catalog = dataSource.GetDataSourceName();
      }
      if (!NameUtil.qp(settings.Database))
      {
        schema = new SchemaInfo(catalog, settings.Database, null);
        result = new SchemaInfo[] { schema };
      }
      else
      {
        connection = servers.AcquireConnection(connectionKey);
        connection.Authenticate(MessageFactory.AdminDatabase);
        reader = new ChildNodeProvider(connection, catalog);
        result = reader.GetDatabases();
      }
      return result;
    }

    /// <summary>
    /// When no schema is given and none is configured, each database from GetCollections is logged
    /// into in turn and the table lists are joined in that order. Otherwise only the one schema is
    /// read.
    /// </summary>
    public override TableInfo[] GetColumns(string catalog, string schema, string table)
    {
      MongoConnection2 connection;
      SchemaReader reader;
      SchemaInfo[] schemas;
      ObjectPool<TableInfo> tables;
      TableInfo[] found;
      TableInfo[] result;
      if (catalog == null)
      {
        catalog = dataSource.GetDataSourceName();
      }
      if (NameUtil.qp(schema))
      {
        schema = settings.Database;
      }
      connection = servers.AcquireConnection(connectionKey);
      if (NameUtil.qp(schema))
      {
        schemas = GetCollections(catalog);
        tables = new ObjectPool<TableInfo>();
        var allSchemas = schemas;
        int schemaIndex = 0;
        for (; schemaIndex < allSchemas.Length; schemaIndex++)
        {
          SchemaInfo current = allSchemas[schemaIndex];
          connection.Authenticate(current.G());
          reader = new ChildNodeProvider(connection, catalog);
          found = reader.GetTables(current.G());
          TableInfo[] foundTables = found;
          int tableIndex = 0;
          TableInfo item;
          for (; tableIndex < foundTables.Length; tableIndex++)
          {
            item = foundTables[tableIndex];
            tables.Add(item);
          }
        }
        result = (TableInfo[])tables.ToArray(typeof(TableInfo));
      }
      else
      {
        connection.Authenticate(schema);
        reader = new ChildNodeProvider(connection, catalog);
        result = reader.GetTables(schema);
      }
      return result;
    }

    public override TableInfo[] GetParameters(string catalog, string schema, string table)
    {
      MongoConnection2 connection;
      SchemaReader reader;
      TableInfo[] result;
      if (catalog == null)
      {
        catalog = dataSource.GetDataSourceName();
      }
      if (NameUtil.qp(schema))
      {
        schema = settings.Database;
      }
      connection = servers.AcquireConnection(connectionKey);
      connection.Authenticate(schema);
      reader = new ViewSource(connection, catalog);
      result = reader.GetProcedures(schema);
      return result;
    }

    /// <summary>
    /// Picks the reader for the table. IndexedRecordLoader is used when CollectionInfo.TryCreate
    /// returns an object, ViewSource when the name matches an entry from dataSource.GetViews, and
    /// ChildNodeProvider otherwise. An exception while listing views is caught, and the table is
    /// then read by ChildNodeProvider.
    /// </summary>
    public override ColumnInfo[] GetRelations(string catalog, string schema, string table)
    {
      MongoConnection2 connection;
      SchemaReader reader;
      CollectionInfo collection;
      bool isView;
      TableInfo[] views;
      ColumnInfo[] rows, result;
      if (catalog == null)
      {
        catalog = dataSource.GetDataSourceName();
      }
      if (NameUtil.qp(schema))
      {
        schema = settings.Database;
      }
      connection = servers.AcquireConnection(connectionKey);
      connection.Authenticate(schema);
      collection = CollectionInfo.TryCreate(new TableRef(table), dataSource);
      if (collection != null)
      {
        reader = new IndexedRecordLoader(connection, catalog);
      }
      else
      {
        isView = false;
        try
        {
          views = dataSource.GetViews(catalog, schema, null);
          TableInfo[] allViews = views;
          int index = 0;
          for (; index < allViews.Length; index++)
          {
            TableInfo view = allViews[index];
            if (NameUtil.TF(view.G(), table))
            {
              isView = true;
              break;
            }
          }
        }
        catch (System.Exception)
        {
        }
        if (isView)
        {
          reader = new ViewSource(connection, catalog);
        }
        else
        {
          reader = new ChildNodeProvider(connection, catalog);
        }
      }
      rows = reader.ReadRows(schema, table);
      base.GetRelations(catalog, schema, table);
      result = rows;
      return result;
    }

    /// <summary>
    /// Every call throws CommandException.
    /// </summary>
    public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
    {
      throw new CommandException("Get_indexes is not supported.");
    }

    /// <summary>
    /// Returns the ChildNodeProvider's GetViews output for the schema; the table argument is not
    /// passed on.
    /// </summary>
    public override ProcedureInfo[] GetTables(string catalog, string schema, string table)
    {
      MongoConnection2 connection;
      SchemaReader reader;
      ProcedureInfo[] result;
      if (catalog == null)
      {
        catalog = dataSource.GetDataSourceName();
      }
      if (NameUtil.qp(schema))
      {
        schema = settings.Database;
      }
      connection = servers.AcquireConnection(connectionKey);
      connection.Authenticate(schema);
      reader = new ChildNodeProvider(connection, catalog);
      result = reader.GetViews(schema);
      return result;
    }

    /// <summary>
    /// Returns the ChildNodeProvider's GetForeignKeys output for the schema and table.
    /// </summary>
    public override ParameterInfo2[] GetViews(string catalog, string schema, string table)
    {
      MongoConnection2 connection;
      SchemaReader reader;
      ParameterInfo2[] result;
      if (catalog == null)
      {
        catalog = dataSource.GetDataSourceName();
      }
      if (NameUtil.qp(schema))
      {
        schema = settings.Database;
      }
      connection = servers.AcquireConnection(connectionKey);
      connection.Authenticate(schema);
      reader = new ChildNodeProvider(connection, catalog);
      result = reader.GetForeignKeys(schema, table);
      return result;
    }

    public override IRecordCursor CreateCommand(CommandRequest request)
    {
      IRecordCursor cursor = null;
      return cursor;
    }

    /// <summary>
    /// The database comes from target.q() when that is non-null, and from settings.Database
    /// otherwise. A DataAccessException during login becomes a "doesn't exist" error. A request
    /// with a positive request.K().eQ() and a non-null command.K() goes to
    /// CollectionOperationFactory. Any other command with a target uses SimpleOperationFactory when
    /// CollectionInfo.TryCreate recognizes the target, and OperationFactory otherwise, with flags
    /// == 16 passed through. Text with no target is parsed as a shell command.
    /// </summary>
    public override IRecordCursor ExecuteQuery(CommandRequest request, QueryParameters parameters, int flags)
    {
      CommandText command = request.j();
      TableRef target = command.K() != null ? command.K().ic() : null;
      string database;
      MongoConnection2 connection;
      IDocumentSource source;
      PlanBuilderBase plan;
      CollectionInfo collection;
      ShellCommandParser parser;
      IRecordCursor cursor;
      if (target != null && target.q() != null)
      {
        database = target.q();
      }
      else
      {
        database = settings.Database;
      }
      connection = servers.AcquireConnection(connectionKey);
      try
      {
        connection.Authenticate(database);
      }
      catch (DataAccessException)
      {
        throw Messages.CreateError("executeQuery", "The database '{0}' doesn't exist.", new object[] { database });
      }
      if (request.K() != null && (request.K().eQ() > 0 && command.K() != null))
      {
        source = new CollectionOperationFactory(dataSource, connection, request, parameters);
        plan = source.CreateOperation();
        cursor = plan.BuildPlan();
      }
      else if (target != null)
      {
        collection = CollectionInfo.TryCreate(target, dataSource);
        if (collection != null)
        {
          source = new SimpleOperationFactory(dataSource, connection, command.K(), parameters);
        }
        else
        {
          source = new OperationFactory(dataSource, connection, command.K(), parameters, flags == 16);
        }
        plan = source.CreateOperation();
        cursor = plan.BuildPlan();
      }
      else
      {
        // Parse errors are thrown again with the command text and NameUtil.Ag of the exception. A
        // query whose D().G() exceeds 1 goes to SimpleOperationFactory, and any other query to
        // OperationFactory.
        parser = new ShellCommandParser(command.q());
        try
        {
          parser.Parse();
        }
        catch (System.Exception ex)
        {
          throw Messages.CreateError("executeQuery", "Unable to parse the shell command, {0}, {1}.", new object[] { command.q(), NameUtil.Ag(ex) });
        }
        if (parser.GetQuery().D().G() > 1)
        {
          source = new SimpleOperationFactory(dataSource, connection, parser.GetQuery(), null);
        }
        else
        {
          source = new OperationFactory(dataSource, connection, parser.GetQuery(), null, false);
        }
        plan = source.CreateOperation();
        // A null plan is logged at level 0 and yields an EmptyColumnReader instead of an error.
        if (null != plan)
        {
          cursor = plan.BuildPlan();
        }
        else
        {
          connection.Log(Messages.Format("The query '{0}' is not supported.", new object[] { command.q() }), 0);
          cursor = new EmptyColumnReader();
        }
      }
      return cursor;
    }

    /// <summary>
    /// Uses a new MongoConnection2 rather than the registry's. With no database configured, it only
    /// opens and closes the connection. Otherwise it logs into settings.Database, and on a
    /// DataAccessException it closes the connection and throws a "doesn't exist" error.
    /// </summary>
    public override void TestConnection()
    {
      MongoConnection2 connection = new MongoConnection2(dataSource.GetConfiguration(), settings, connectionKey);
      connection.Open();
      if (NameUtil.qp(settings.Database))
      {
        connection.Close();
      }
      else
      {
        try
        {
          connection.Authenticate(settings.Database);
        }
        catch (DataAccessException)
        {
          connection.Close();
          throw Messages.CreateError("executeQuery", "The database '{0}' doesn't exist.", new object[] { settings.Database });
        }
      }
    }

    /// <summary>
    /// Acquires the registry connection for connectionKey. base.Open runs afterwards, and only for
    /// a MongoConnection source.
    /// </summary>
    public override void Open()
    {
      servers.AcquireConnection(connectionKey);
      if (dataSource is MongoConnection)
      {
        base.Open();
      }
    }

    public override void Release()
    {
      servers.RemoveServer(connectionKey);
    }

    /// <summary>
    /// GetTransaction and GetOptions return null and ConfigureOptions does nothing, so no
    /// transaction or option support is offered here.
    /// </summary>
    public override Database GetTransaction()
    {
      Database transaction = null;
      return transaction;
    }

    public override void ConfigureOptions(IMetaDataListener listener)
    {
    }

    public override IMetaDataListener GetOptions()
    {
      IMetaDataListener listener = null;
      return listener;
    }
  }

  #endregion
}
