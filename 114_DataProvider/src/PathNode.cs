/*
 * Builds and queries trees of dotted path segments, and uses them with the reply and
 * result-reading classes around them. The PathNode parsers split comma-separated name and value
 * lists and break each name into segments. They either merge the segments into one tree, where a
 * leaf's Key is the matching value and its Index is the entry position, or keep a separate chain
 * per entry. ReplyAssembler reads 36-byte headers from a byte stream, sends each message body to
 * the channel registered under the header's code, and carries partial data across Feed calls. The
 * cursor classes hand out converted column values, and ShellCommandParser turns "db....find(...)"
 * text into a FindQuery for FindCommandBuilder.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Reflection;

namespace DataProvider
{
	/// <summary>
	/// A tree node for one path segment held in Value. Leaves mark the end of a parsed path and
	/// carry the entry's Key and position (Index). Parent links are set by AddChild, so a node can
	/// be walked both up and down.
	/// </summary>
	internal sealed class PathNode
	{
		/// <summary>
		/// Compared with the caller's value delimiter to choose which NameUtil splitter breaks a
		/// name into segments.
		/// </summary>
		private static char PathSeparator = '.';

		/// <summary>
		/// Stays -1 until the node ends a parsed path or is given a position by a caller such as
		/// RowSet.Create; IndexOf also returns -1 when no key matches.
		/// </summary>
		public int Index = - 1;
		public bool IsLeaf = false;
		public PathNode Parent;

		/// <summary>
		/// Stays null until the first AddChild, so every reader checks for null before walking it.
		/// </summary>
		public ItemList<PathNode> Children;
		public System.String Value;
		public System.String Key;

		public PathNode()
		{
		}

		/// <summary>
		/// Walks from rootItem down through the first child at each level, appending each non-null
		/// Value, and appends defaultValue under the builder check at the top of every pass;
		/// sibling branches are never visited.
		/// </summary>
		public static System.String BuildValue(PathNode rootItem, System.String defaultValue)
		{
			TextBuilder sb = new TextBuilder(); // 현재 값을 가지는 자리의 원소를 찾아가며 값을 append한다. 

			PathNode item = rootItem;
			while (true)
			{
				if (sb.f() > 0)
				{
					sb.tx(defaultValue);
				}
				if (item.Value != null)
				{
					sb.tx(item.Value);
				}
				// Only child 0 is followed, so for a root with children "a" and "b" the text comes
				// from "a" and its own first descendants.
				if (item.Children != null && item.Children.G() > 0)
				{
					item = item.Children.iJ(0);
				}
				else
				{
					break;
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Same as ParseDelimited with "," between entries and '.' between segments.
		/// </summary>
		public static PathNode ParseDotted(System.String nameText, System.String valueText)
		{
			char delimit = PathSeparator;

			return ParseDelimited(nameText, valueText, ",", delimit);
		}

		/// <summary>
		/// Entry j of nameText becomes a path of segments and entry j of valueText becomes that
		/// path's Key. All paths share one root, so common prefixes are merged into single nodes.
		/// </summary>
		public static PathNode ParseDelimited(System.String nameText, System.String valueText, System.String nameDelimit, char valueDelimit)
		{
			System.String[] nameArray = NameUtil.TM(nameText, nameDelimit);
			// Values are split with the name delimiter too, and entry j of the values is read for
			// every j of the names before the try block. valueText therefore has to yield at least
			// as many entries as nameText.
			System.String[] valueArray = NameUtil.TM(valueText, nameDelimit);

			PathNode root = new PathNode();

			for (int j = 0; j < nameArray.Length; j ++)
			{
				System.String tableOrQueryAlias = valueArray[j];
				System.String columnType = nameArray[j];
				// Names for which NameUtil.qp returns true are skipped, but j still advances, so
				// later leaves keep their original position as Index.
				if (NameUtil.qp(columnType))
					continue;

				// Any exception while splitting or inserting one entry drops only that entry; the
				// other entries are still added to the tree.
				try
				{
					System.Object[] tree;
					// When the value delimiter equals PathSeparator, the single-character splitter
					// is used so a name such as "$field30002.a.b" is cut only at '.'.
					if (PathSeparator == valueDelimit)
					{
						// $field30002.a.b 같은 경우 배열을 . 으로만 해야 함. 여러개의 delimit을 지원하는 함수 사용하면 안됨.
						tree = NameUtil.Ts(columnType, valueDelimit);
					}
					else
					{
						tree = NameUtil.p(columnType, valueDelimit, true);
					} // 다중 delimiter를 이용하여 하나의 스트링으로 스트링 분리
					// For names "a.b,a.c" and values "x,y", both calls reuse node "a", giving
					// leaves b (Key x, Index 0) and c (Key y, Index 1).
					AddPath(root, tree, 0, tableOrQueryAlias, j);
				}
				catch (System.Exception)
				{
				}
			}

			return root;
		}

		/// <summary>
		/// Joins each column's A() into a comma list of names and its W() into a comma list of
		/// values, keeping both lists in the same order, then parses them into one merged tree.
		/// </summary>
		public static PathNode FromColumns(Collection<ColumnDefinition> t, char vdelimit)
		{
			TextBuilder nSb = new TextBuilder();
			TextBuilder vSb = new TextBuilder();

			for (int i = 0; i < t.B(); i ++)
			{
				ColumnDefinition temp = t.X(i);
				System.String tableAlias = temp.W();
				System.String columnAlias = temp.A();

				if (nSb.f() > 0)
				{
					nSb.tx(",");
				}
				nSb.tx(columnAlias);

				if (vSb.f() > 0)
				{
					vSb.tx(",");
				}
				vSb.tx(tableAlias);
			}

			return ParseDelimited(nSb.ToString(), vSb.ToString(), ",", vdelimit);
		}

		/// <summary>
		/// Same as ParseManyDelimited with "," between entries and '.' between segments.
		/// </summary>
		public static PathNode[] ParseMany(System.String nameText, System.String valueText)
		{
			char valueDelimit = ".".ToCharArray()[0];
			return ParseManyDelimited(nameText, valueText, ",", valueDelimit);
		}

		/// <summary>
		/// Unlike ParseDelimited, this builds one separate chain per entry and does not merge
		/// shared prefixes. The returned array follows the surviving entries, so a skipped entry
		/// shifts array positions while each chain's Index keeps the original j.
		/// </summary>
		public static PathNode[] ParseManyDelimited(System.String nameText, System.String valueText, System.String nameDelimit, char valueDelimit)
		{
			System.String[] nameArray = NameUtil.TM(nameText, nameDelimit);
			System.String[] valueArray = NameUtil.TM(valueText, nameDelimit);

			ObjectPool<PathNode> l = new ObjectPool<PathNode>();

			for (int j = 0; j < nameArray.Length; j ++)
			{
				System.String tableOrQueryAlias = valueArray[j];
				System.String columnType = nameArray[j];
				if (NameUtil.qp(columnType))
					continue;

				try
				{
					System.Object[] tree;
					if (PathSeparator == valueDelimit)
					{
						// $field30002.a.b 같은 경우 배열을 . 으로만 해야 함. 여러개의 delimit을 지원하는 함수 사용하면 안됨.
						tree = NameUtil.Ts(columnType, valueDelimit);
					}
					else
					{
						tree = NameUtil.p(columnType, valueDelimit, true);
					} // 다중 delimiter를 이용하여 하나의 스트링으로 스트링 분리
					l.Add(CreateChain(tree, tableOrQueryAlias, j));
				}
				catch (System.Exception)
				{
				}
			}

			PathNode[] roots = new PathNode[l.C()];
			for (int j = 0; j < l.C(); j ++)
			{
				roots[j] = l.u(j);
			}
			return roots;
		}

		/// <summary>
		/// Builds root -&gt; segment nodes in order. Both the root and the last node get level as
		/// Index, and the last node also gets key. For tree {"a","b"}, key "x", level 2 this gives
		/// root(Index 2) -&gt; a -&gt; b(leaf, Key x, Index 2); an empty tree makes the root itself
		/// the leaf.
		/// </summary>
		private static PathNode CreateChain(System.Object[] tree, System.String key, int level)
		{
			PathNode root = new PathNode();
			root.Index = level;
			PathNode sub = root;
			for (int k = 0; k < tree.Length; k ++)
			{
				PathNode leaf = new PathNode();
				leaf.Value = (System.String) tree[k];
				sub.AddChild(leaf);

				sub = leaf;
			}
			sub.Index = level;
			sub.IsLeaf = true;
			sub.Key = key;
			return root;
		}

		/// <summary>
		/// Inserts tree[pos..] under root one segment per recursion, reusing a matching child when
		/// FindChild finds one. Segments are turned into text with Convert.ToString before
		/// matching.
		/// </summary>
		private static void AddPath(PathNode root, System.Object[] tree, int pos, System.String key, int level)
		{
			if (tree.Length <= pos)
				return ;
			System.Object segment = tree[pos];
			System.String nameText = System.Convert.ToString(segment);
			PathNode temp = root.FindChild(nameText);
			if (temp == null)
			{
				temp = new PathNode();
				temp.Value = nameText;
				root.AddChild(temp);
			}
			// The node for the final segment becomes a leaf. If two entries have the same path,
			// the later entry overwrites Key and Index, so only its position survives.
			if (pos == tree.Length - 1)
			{
				temp.IsLeaf = true;
				temp.Key = key;
				temp.Index = level;
			}
			else
			{
				AddPath(temp, tree, pos + 1, key, level);
			}
		}

		/// <summary>
		/// Appends without checking for an equal Value or an existing parent, and makes this node
		/// the child's Parent.
		/// </summary>
		public void AddChild(PathNode v)
		{
			if (Children == null)
			{
				Children = new ItemList<PathNode>();
			}

			Children.Add(v);
			v.Parent = this;
		}

		/// <summary>
		/// Returns the first child in insertion order whose Value equals nameText. A child whose
		/// Value is "[]" also matches any text that parses as an int.
		/// </summary>
		public PathNode FindChild(System.String nameText)
		{
			if (Children == null)
				return null;
			int j;
			int cCount = Children.G();

			for (j = 0; j < cCount; j ++)
			{
				PathNode temp = Children.iJ(j);
				if (nameText.Equals(temp.Value))
					return temp;
				// With children "a" and "[]", FindChild("3") returns the "[]" node while
				// FindChild("a") returns "a"; if "[]" comes first, an integer name stops at it.
				if ("[]".Equals(temp.Value) && IsInteger(nameText))
					return temp;
			}
			return null;
		}

		private PathNode FindDescendant(System.String nameText)
		{
			return FindByKey(nameText, this);
		}

		/// <summary>
		/// Searches this node and its descendants by Key, not by Value, and returns the Index of
		/// the first match found depth-first.
		/// </summary>
		public int IndexOf(System.String nameText)
		{
			PathNode temp = this.FindDescendant(nameText);
			if (temp != null)
				return temp.Index;
			return - 1;
		}

		/// <summary>
		/// Pre-order search: checks node's own Key first, then each child subtree in order,
		/// stopping at the first hit. A null Key never equals key, so inner nodes without a Key are
		/// passed over.
		/// </summary>
		private static PathNode FindByKey(System.String key, PathNode node)
		{
			if (null == node)
			{
				return null;
			}
			if (key.Equals(node.Key))
			{
				return node;
			}
			PathNode find = null;
			int len = 0;
			if (node.Children != null)
			{
				len = node.Children.G();
			}
			for (int count = 0; count < len; count++)
			{
				PathNode sub = node.Children.iJ(count);
				PathNode item = FindByKey(key, sub);
				if (item != null)
				{
					find = item;
					break;
				}
			}
			return find;
		}

		/// <summary>
		/// Passes each leaf's Key and Index to a new ColumnConverter in depth-first order, starting
		/// with this node.
		/// </summary>
		public ColumnConverter ToDictionary()
		{
			ColumnConverter tree = new ColumnConverter();
			CollectValues(this, tree);
			return tree;
		}

		/// <summary>
		/// True only when Int32.Parse succeeds. "12" gives true, while "1.5", "99999999999"
		/// (outside int range) and null give false because the exception is swallowed.
		/// </summary>
		public static bool IsInteger(System.String n)
		{
			bool answer = false;
			try
			{
				int nn = System.Int32.Parse(n);
				answer = true;
			}
			catch (System.Exception)
			{
			}
			return answer;
		}

		/// <summary>
		/// Pre-order walk: a leaf is reported before its own children, so a leaf that also has
		/// children contributes its entry before theirs.
		/// </summary>
		private static void CollectValues(PathNode item, ColumnConverter model)
		{
			if (item.IsLeaf)
			{
				model.f(item.Key, (object) item.Index);
			}
			if (item.Children != null)
			{
				Cursor<PathNode> it = item.Children.u();
				try
				{
					while (it.MoveNext())
					{
						PathNode child = it.Current;
						CollectValues(child, model);
					}
				}
				finally
				{
					// The cursor is disposed in finally, so it is released even if the model call
					// throws during the walk.
					if (it != null)
					{
						((System.IDisposable) it).Dispose();
					}
				}
			}
		}
	}

	/// <summary>
	/// Holds fields parsed from a reply header. Its getters return the stored values under other
	/// names: GetCount returns the charset id and GetRequestId returns the byteSwaps value.
	/// </summary>
	internal class ResponseHeader
	{
		private WireHeader MessageHeader;
		private int flag;
		private long swapBytes;
		private int bufferSize;
		private int serverCharset;

		private TimestampValue ByteBufferSwap;

		protected internal ResponseHeader(WireHeader requestHeader, int flags, long byteSwaps, int maxBufferSize
			, int charsetId)
		{
			MessageHeader = requestHeader;
			flag = flags;
			swapBytes = byteSwaps;
			bufferSize = maxBufferSize;
			serverCharset = charsetId;
			// build runs after all fields are assigned because it reads swapBytes, bufferSize and
			// serverCharset.
			build();
		}

		private void build()
		{
			ByteBufferSwap = new TimestampValue(swapBytes, bufferSize, serverCharset);
		}

		public WireHeader GetSource()
		{
			WireHeader Result = MessageHeader;
			return Result;
		}

		public bool IsResponse()
		{
			// Tests bit value 2 only: flags 3 or 2 give true, while flags 1 or 4 give false.
			bool Result = (flag & 2) > 0;
			return Result;
		}

		public int GetCount()
		{
			int Result = serverCharset;
			return Result;
		}

		public long GetRequestId()
		{
			long Result = swapBytes;
			return Result;
		}

		/// <summary>
		/// Reads one 36-byte header from channel and parses it from offset 0. requestId is used
		/// only in the error message.
		/// </summary>
		public static ResponseHeader ReadHeader(BufferedChannel channel, int requestId)
		{
			byte[] Result = new byte[36];
			int LResult = channel.Read(Result);
			// Only a non-positive read count is treated as failure; the buffer is then handed to
			// MessageFactory.ReadHeader as is.
			if (LResult <= 0)
			{
				System.String LA = "readHeader";
				System.String LB = "Unable to read the header of reply message response to {0}.";
				System.Object[] LC = new System.Object[1];
				LC[0] = requestId;
				throw Messages.CreateError(LA, LB, LC);
			}

			ResponseHeader H = MessageFactory.ReadHeader(Result, 0);
			ResponseHeader I = H;
			return I;
		}
	}

	/// <summary>
	/// Forward-only cursor over a message: each MoveNext calls Advance, and values are read by
	/// column position and converted with the column's own metadata.
	/// </summary>
	internal sealed class ColumnReader : IRecordCursor
	{
		private readonly aRh piecewisedMessage;
		private readonly ColumnInfo[] types;
		private readonly IDataSource connectionProperties;

		public ColumnReader(ColumnInfo[] types, aRh message, IDataSource connectionProps)
		{
			this.types = types;
			this.piecewisedMessage = message;
			this.connectionProperties = connectionProps;
		}

		/// <summary>
		/// Moving backward or to an absolute position is not available here; both calls just return
		/// false.
		/// </summary>
		public bool MovePrevious()
		{
			return false;
		}

		public bool MoveNext()
		{
			bool more = piecewisedMessage.Advance();
			return more;
		}

		public bool MoveAbsolute(int pos)
		{
			return false;
		}

		public void Close()
		{
			piecewisedMessage.Close();
		}

		public ColumnInfo[] GetColumns()
		{
			ColumnInfo[] result = types;
			return result;
		}

		public object GetValue(int i)
		{
			// Passes types[i].p() as the requested type, so GetTypedValue receives the same code
			// as both source and target.
			int jdbcType = types[i].p();
			object o = GetTypedValue(i, jdbcType);
			return o;
		}

		public object GetTypedValue(int index, int jdbcType)
		{
			// The "convertdatetimetogmt" setting is read on every call and counts as false when it
			// is absent.
			bool convert = NameUtil.TT(connectionProperties.GetSetting("convertdatetimetogmt"), false); // auto false
			object result = SearchHelpers.ConvertValue(ValueConverter.avf, types[index].p(), jdbcType, piecewisedMessage.GetValue(index));
			// Only DateFormatter results are replaced, by their Y() result, and only when the
			// setting is on; other values are returned as converted.
			if (result is DateFormatter && convert)
			{
				result = ((DateFormatter) result).Y();
			}
			return result;
		}

		public int GetColumnCount()
		{
			int count = types.Length;
			return count;
		}

		public int GetResultIndex()
		{
			int n = piecewisedMessage.BatchCount();
			return n;
		}

		public void SetOptions(FilterSpec props)
		{
		}
	}

	/// <summary>
	/// Cursor with no rows and no columns: every move fails, every read yields null and every count
	/// is 0, so it can stand in where a reader is required.
	/// </summary>
	internal sealed class EmptyColumnReader : IRecordCursor
	{
		public bool MovePrevious()
		{
			bool Result = false;
			return Result;
		}

		public bool MoveNext()
		{
			bool Result = false;
			return Result;
		}

		public bool MoveAbsolute(int pos)
		{
			bool Result = false;
			return Result;
		}

		public void Close()
		{
		}

		public ColumnInfo[] GetColumns()
		{
			ColumnInfo[] LResult = new ColumnInfo[0];
			return LResult;
		}

		public object GetValue(int i)
		{
			object Result = null;
			return Result;
		}

		public object GetTypedValue(int index, int jdbcType)
		{
			object Result = null;
			return Result;
		}

		public int GetColumnCount()
		{
			int Result = 0;
			return Result;
		}

		public int GetResultIndex()
		{
			int Result = 0;
			return Result;
		}

		public void SetOptions(FilterSpec props)
		{
		}
	}

	/// <summary>
	/// Same as ColumnReader except that column i is read from message slot i + conTID, so a fixed
	/// number of leading slots is skipped.
	/// </summary>
	internal sealed class OffsetColumnReader : IRecordCursor
	{
		private readonly aRh piecewisedMessage;
		private readonly ColumnInfo[] types;
		private readonly int conTID;
		private readonly IDataSource connectionProperties;

		public OffsetColumnReader(ColumnInfo[] types, aRh message, int conTID, IDataSource connectionProps)
		{
			this.types = types;
			this.piecewisedMessage = message;
			this.connectionProperties = connectionProps;
			this.conTID = conTID;
		}

		public bool MovePrevious()
		{
			bool result = false;
			return result;
		}

		public bool MoveNext()
		{
			bool more = piecewisedMessage.Advance();
			return more;
		}

		public bool MoveAbsolute(int pos)
		{
			bool result = false;
			return result;
		}

		public void Close()
		{
			piecewisedMessage.Close();
		}

		public ColumnInfo[] GetColumns()
		{
			ColumnInfo[] result = types;
			return result;
		}

		public object GetValue(int i)
		{
			int jdbcType = types[i].p();
			object o = GetTypedValue(i, jdbcType);
			return o;
		}

		public object GetTypedValue(int index, int jdbcType)
		{
			bool convert = NameUtil.TT(connectionProperties.GetSetting("convertdatetimetogmt"), false); // auto false
			// With conTID 2, column 0 is read from message slot 2 while its type still comes from
			// types[0].
			object result = SearchHelpers.ConvertValue(ValueConverter.avf, types[index].p(), jdbcType, piecewisedMessage.GetValue(index + conTID));
			if (result is DateFormatter && convert)
			{
				result = ((DateFormatter) result).Y();
			}
			return result;
		}

		public int GetColumnCount()
		{
			int count = types.Length;
			return count;
		}

		public int GetResultIndex()
		{
			int n = piecewisedMessage.BatchCount();
			return n;
		}

		public void SetOptions(FilterSpec props)
		{
		}
	}

	/// <summary>
	/// ColumnReader variant that also reports buffering state from the message. IsRowFiltered and
	/// HasMoreRows delegate to the message, and GetPosition reports the same count as
	/// GetResultIndex.
	/// </summary>
	internal sealed class FilteredColumnReader : IRecordCursor, IBufferedState
	{
		private readonly aRh piecewisedMessage;
		private readonly ColumnInfo[] types;
		private readonly IDataSource connectionProperties;

		public FilteredColumnReader(ColumnInfo[] types, aRh message, IDataSource connectionProps)
		{
			this.types = types;
			this.piecewisedMessage = message;
			this.connectionProperties = connectionProps;
		}

		public bool IsRowFiltered(int i)
		{
			bool result = piecewisedMessage.IsNullAt(i);
			return result;
		}

		public int GetPosition()
		{
			int Result = piecewisedMessage.BatchCount();
			return Result;
		}

		/// <summary>
		/// The position cannot be changed here; the call is ignored and GetStart is fixed at 0.
		/// </summary>
		public void SetPosition(int i)
		{
		}

		public int GetStart()
		{
			int target = 0;
			return target;
		}

		public bool HasMoreRows()
		{
			bool result = piecewisedMessage.CanSeek();
			return result;
		}

		public bool IsBuffered()
		{
			bool result = piecewisedMessage.HasPendingRows();
			return result;
		}

		public bool CanRead()
		{
			bool result = true;
			return result;
		}

		public bool MovePrevious()
		{
			bool Result = false;
			return Result;
		}

		public bool MoveNext()
		{
			bool more = piecewisedMessage.Advance();
			return more;
		}

		/// <summary>
		/// Only pos -1 is accepted, and it reports whether the message can still seek; any other
		/// position returns false without moving.
		/// </summary>
		public bool MoveAbsolute(int pos)
		{
			bool result;

			bool flag = pos != -1;
			if (!flag)
			{
				result = HasMoreRows();
			}
			else
			{
				result = false;
			}

			return result;
		}

		public void Close()
		{
			piecewisedMessage.Close();
		}

		public ColumnInfo[] GetColumns()
		{
			ColumnInfo[] result = types;
			return result;
		}

		public object GetValue(int i)
		{
			int jdbcType = types[i].p();
			object o = GetTypedValue(i, jdbcType);
			return o;
		}

		public object GetTypedValue(int index, int jdbcType)
		{
			bool convert = NameUtil.TT(connectionProperties.GetSetting("convertdatetimetogmt"), false); // auto false
			object result = SearchHelpers.ConvertValue(ValueConverter.avf, types[index].p(), jdbcType, piecewisedMessage.GetValue(index));
			if (result is DateFormatter && convert)
			{
				result = ((DateFormatter) result).Y();
			}
			return result;
		}

		public int GetColumnCount()
		{
			int count = types.Length;
			return count;
		}

		public int GetResultIndex()
		{
			int n = piecewisedMessage.BatchCount();
			return n;
		}

		public void SetOptions(FilterSpec props)
		{
		}
	}

	/// <summary>
	/// Connection endpoint data plus running counters. version is fixed to 1 by the constructor.
	/// </summary>
	internal sealed class ConnectionInfo
	{
		public readonly System.String host;
		public readonly System.String database;
		public readonly bool useSsl;

		public int sentCount;
		public int receivedCount;

		public readonly int version;

		/// <summary>
		/// Both arrays start empty rather than null, so readers can take Length without a null
		/// check.
		/// </summary>
		public byte[] pendingBytes = new byte[0];
		public byte[] bufferedBytes = new byte[0];

		protected internal ConnectionInfo(System.String host, System.String database, bool useSsl)
		{
			this.host = host;
			this.database = database;
			this.version = 1;
			this.useSsl = useSsl;
			this.sentCount = 0;
			this.receivedCount = 0;
		}
	}

	/// <summary>
	/// Splits a byte stream of back-to-back messages into per-request channels. Each message starts
	/// with a 36-byte header naming the target and its length. State lives across Feed calls:
	/// parsingMessage is null while a header is awaited, and rmnBufferEntity counts body bytes
	/// still owed.
	/// </summary>
	internal class ReplyAssembler : IChecksum
	{
		/// <summary>
		/// Body bytes of the current message not yet written to serverConnection; newMessage resets
		/// it to 0.
		/// </summary>
		private int rmnBufferEntity;
		/// <summary>
		/// Keyed by the decimal text of the request id; apply looks up the header's GetOpCode in
		/// the same form.
		/// </summary>
		private TypedHashtable<System.String, BufferedChannel> asynchCallBackPool = new TypedHashtable<System.String, BufferedChannel>();
		private WireHeader parsingMessage = null;
		private ChunkBuffer buffer = new ChunkBuffer();
		private BufferedChannel serverConnection = null;

		public ReplyAssembler()
		{
			newMessage();
		}

		/// <summary>
		/// Register replaces any channel already stored under the same id; Unregister removes the
		/// id.
		/// </summary>
		public void Register(int reqId, BufferedChannel channel)
		{
			asynchCallBackPool.Replace(System.Convert.ToString(reqId), channel);
		}

		public void Unregister(int reqId)
		{
			asynchCallBackPool.RemoveKey(System.Convert.ToString(reqId));
		}

		/// <summary>
		/// Consumes bytes from srcFragment starting at srcPos and returns how many were used. It
		/// returns 0 only when a header is needed and fewer than 36 bytes remain.
		/// </summary>
		private int apply(byte[] srcFragment, int srcPos, int remainedSourceBytes)
		{
			int num = 0;

			if (null == parsingMessage)
			{
				if (remainedSourceBytes >= 36)
				{
					ResponseHeader byteOrderBreaker = MessageFactory.ReadHeader(srcFragment, srcPos);
					parsingMessage = byteOrderBreaker.GetSource();

					// A code that was never registered is an error: state is reset before throwing
					// so the next Feed starts at a header.
					if (asynchCallBackPool.ContainsKey(System.Convert.ToString(byteOrderBreaker.GetSource().GetOpCode())))
					{
						serverConnection = asynchCallBackPool.Lookup(System.Convert.ToString(byteOrderBreaker.GetSource().GetOpCode()));
					}
					else
					{
						System.String LJ = "ResponseDispatcher";
						System.String KUW = "Unable to find the requestID {0}.";
						System.Object[] LIP = new System.Object[1];
						LIP[0] = byteOrderBreaker.GetSource().GetOpCode();
						newMessage();
						throw Messages.CreateError(LJ, KUW, LIP);
					}

					// The header's GetRequestId value is used as the whole message length
					// including the 36 header bytes. With 100 the channel limit is 100, and 64
					// body bytes are left after the header is written.
					serverConnection.SetReadLimit(parsingMessage.GetRequestId());

					byte[] buf = new byte[36];
					Clock.n(srcFragment, srcPos, buf, 0, buf.Length);
					serverConnection.Write(buf);

					rmnBufferEntity = (parsingMessage.GetRequestId() - buf.Length);

					num += buf.Length;
					srcPos += buf.Length;
					remainedSourceBytes -= buf.Length;
				}
				else
				{
					// less than message header size, skip
					buffer.VF(srcFragment, srcPos, remainedSourceBytes);
					// The short tail goes to the chunk buffer instead, and the returned 0 ends the
					// Feed loop.
					return num;
				}
			}

			// The rest of the body fits: exactly rmnBufferEntity bytes are written, state resets,
			// and any remaining bytes begin the next header on the next loop pass.
			if (rmnBufferEntity <= remainedSourceBytes)
			{
				byte[] xw = new byte[rmnBufferEntity];
				Clock.n(srcFragment, srcPos, xw, 0, xw.Length);
				serverConnection.Write(xw);

				num += xw.Length;

				newMessage();
			}
			else
			{
				// At offset 0 the whole fragment is written without a copy, since Feed's first
				// pass has remainedSourceBytes equal to its length.
				if (0 == srcPos)
				{
					serverConnection.Write(srcFragment);
					rmnBufferEntity -= srcFragment.Length;
					num += srcFragment.Length;
				}
				else
				{
					byte[] xw = new byte[remainedSourceBytes];
					Clock.n(srcFragment, srcPos, xw, 0, xw.Length);
					serverConnection.Write(xw);
					rmnBufferEntity -= xw.Length;
					num += xw.Length;
				}
			}

			return num;
		}

		/// <summary>
		/// Calls apply repeatedly until the fragment is used up or apply consumes nothing. Leftover
		/// bytes from an earlier call are routed through the chunk buffer first, so a header split
		/// across fragments is parsed whole.
		/// </summary>
		public bool Feed(byte[] buf)
		{
			if (buffer.C() > 0)
			{
				buffer.cL(buf);
				buf = buffer.o();
				buffer.E();
			}

			bool returnVal = true;
			int pos = 0;
			int leftLength = buf.Length;
			int numberOfApplied;
			// For a 100-byte message: a 50-byte fragment takes 36 header bytes and 14 body bytes,
			// leaving 50 owed. A following 60-byte fragment writes those 50, and its last 10 bytes
			// are too short for a header and go to the buffer.
			while ((numberOfApplied = apply(buf, pos, leftLength)) > 0)
			{
				pos += numberOfApplied;
				leftLength -= numberOfApplied;
				if (leftLength == 0)
				{
					break;
				}
			}

			// The result is true whatever happens; problems surface only as exceptions from apply.
			return returnVal;
		}

		private void newMessage()
		{
			parsingMessage = null;
			rmnBufferEntity = 0;
		}
	}

	/// <summary>
	/// Factory base: each subclass keeps the settings and its parsed paths, and builds a new
	/// ResponseFeeder bound to the given queue on every CreateResponse call.
	/// </summary>
	internal abstract class ResponseBuilderBase
	{
		protected internal ConnectionSettings connection;

		internal abstract ResponseFeeder CreateResponse(IMessageQueue queue);

		protected ResponseBuilderBase()
		{
		}
	}

	internal sealed class SingleRowBuilder : ResponseBuilderBase
	{
		private readonly PathNode specRoot;

		protected internal SingleRowBuilder(ConnectionSettings properties, PathNode item)
		{
			this.connection = properties;
			this.specRoot = item;
		}

		/// <summary>
		/// Builds a ResultTreeBuilder from the single merged path tree.
		/// </summary>
		internal override ResponseFeeder CreateResponse(IMessageQueue queue)
		{
			ResponseFeeder Result = new ResultTreeBuilder(connection, queue, specRoot);
			return Result;
		}
	}

	internal sealed class ArrayRowBuilder : ResponseBuilderBase
	{
		private readonly PathNode[] roots;

		protected internal ArrayRowBuilder(ConnectionSettings properties, PathNode[] roots)
		{
			this.connection = properties;
			this.roots = roots;
		}

		/// <summary>
		/// Builds a DocumentWriter that fills one row slot per root in roots.
		/// </summary>
		internal override ResponseFeeder CreateResponse(IMessageQueue queue)
		{
			ResponseFeeder Result = new DocumentWriter(connection, queue, roots);
			return Result;
		}
	}

	internal sealed class MultiPathBuilder : ResponseBuilderBase
	{
		private readonly PathNode whereClause;
		private readonly PathNode[] selectedColumnNames;
		private readonly PathNode[] bsonPathNames;

		protected internal MultiPathBuilder(ConnectionSettings properties, PathNode whereClause, PathNode[] selectedColumnNames, PathNode[] bsonPathNames)
		{
			this.connection = properties;
			this.whereClause = whereClause;
			this.selectedColumnNames = selectedColumnNames;
			this.bsonPathNames = bsonPathNames;
		}

		/// <summary>
		/// Passes the where tree and both root arrays unchanged to a new RowWriter2.
		/// </summary>
		internal override ResponseFeeder CreateResponse(IMessageQueue queue)
		{
			ResponseFeeder Result = new RowWriter2(connection, queue, whereClause, selectedColumnNames, bsonPathNames);
			return Result;
		}
	}

	internal sealed class CountBuilder : ResponseBuilderBase
	{
		protected internal CountBuilder(ConnectionSettings properties)
		{
			this.connection = properties;
		}

		/// <summary>
		/// The count response needs no paths, only the settings and the queue.
		/// </summary>
		internal override ResponseFeeder CreateResponse(IMessageQueue queue)
		{
			ResponseFeeder Result = new JsonValueWriter(connection, queue);
			return Result;
		}
	}

	/// <summary>
	/// Rewrites query items whose field metadata carries "other:bsonpath" into SourceMapping items
	/// over a shortened path; other items go to the base rewriter. Table references are rebuilt
	/// with aggColumnAlias in their third argument.
	/// </summary>
	internal sealed class PathRewriter : QueryRewriter
	{
		private readonly System.String aggColumnAlias;
		private readonly ScriptText typeProvider;

		protected internal PathRewriter(ScriptText typeProvider, System.String aggColumnAlias)
		{
			this.aggColumnAlias = aggColumnAlias;
			this.typeProvider = typeProvider;
		}

		protected override ColumnDefinition RewriteFromItem(ColumnDefinition e)
		{
			ColumnInfo aggedFieldMetaData = typeProvider.Y(e.A());
			ColumnDefinition result;
			// The metadata comes from typeProvider.Y for the item's A(); without the
			// "other:bsonpath" entry the base rewrite is used unchanged.
			if (aggedFieldMetaData.Y("other:bsonpath") != null)
			{
				System.String bsonPath = aggedFieldMetaData.Y("other:bsonpath");

				System.String path = abbreviate(bsonPath);

				SourceMapping valueExpression;
				// The second SourceMapping argument is taken from e.@in() when it is not null,
				// otherwise from e.W().
				if (e.@in() != null)
				{
					valueExpression = new SourceMapping(path, e.@in());
				}
				else
				{
					valueExpression = new SourceMapping(path, e.W());
				}

				ColumnRef metaDataContainer = new ColumnRef(aggedFieldMetaData);

				valueExpression.D(metaDataContainer);

				result = valueExpression;
			}
			else
			{
				result = base.RewriteFromItem(e);
			}

			return result;
		}

		protected override TableRef RewriteTableReference(TableRef e)
		{
			TableRef newPathExpression = new TableRef(e.D(), e.q(), aggColumnAlias, e.M());
			return newPathExpression;
		}

		/// <summary>
		/// Splits dotdotted at '.', drops every "$" segment and rejoins the rest with '.'; "$.a.b"
		/// becomes "a.b". If the split throws, the result is the empty string.
		/// </summary>
		private static System.String abbreviate(System.String dotdotted)
		{
			object[] nodeArray = new object[0];
			try
			{
				nodeArray = NameUtil.Tq(dotdotted, '.'); // 현재 시스템은 '.'만 지원한다......
			}
			catch (System.Exception)
			{
			}
			TextBuilder sb = new TextBuilder();
			for (int j = 0; j < nodeArray.Length; j ++)
			{
				System.Object item = nodeArray[j];
				if (item.Equals("$"))
					continue;
				if (sb.f() > 0)
				{
					sb.tx(".");
				}
				sb.tx(item);
			}
			System.String answer = sb.ToString();
			return answer;
		}
	}

	/// <summary>
	/// Parses shell-style text such as "db.name.find(...)" into a FindQuery. Parse has to run
	/// before GetQuery returns anything other than null.
	/// </summary>
	internal sealed class ShellCommandParser
	{
		private readonly System.String intext;
		private readonly PathTokenizer tnizer;
		private QueryBase commands;

		public ShellCommandParser(System.String intext)
		{
			this.intext = intext;
			this.tnizer = new PathTokenizer(this.intext, ".");
		}

		private bool hasNextCommand()
		{
			bool Result = tnizer.PR();
			return Result;
		}

		/// <summary>
		/// The first token must match "db". Tokens before find(...) are collected as the field
		/// list, and anything after find(...), or having no find(...) at all, is rejected.
		/// </summary>
		public void Parse()
		{
			if (!hasNextCommand() || !NameUtil.TE("db", tnizer.j()))
			{
				throw new DataAccessException("ShellCmdParser", "The command must start with the 'db' keyword.");
			}
			ItemList<System.String> list = new ItemList<System.String>();
			while (hasNextCommand())
			{
				// db.$db_name.find(...).sort({a:1}).limit(3)
				// => [db, $db_name, find(...), sort({a:1}), limit(3)]
				System.String next = tnizer.j(); // $db_name, find(...), sort({a:1}), limit(3)

				if (next != null)
				{
					if (next.StartsWith("find("))
					{
						// Arguments may contain '.', which the tokenizer also splits on, so tokens
						// are glued back with '.' until one ends with ')'. "db.c.find({a.b:1})"
						// gives the tokens "find({a" and "b:1})", which join back to
						// "find({a.b:1})".
						while (!next.EndsWith(")") && hasNextCommand())
						{
							next = next + "." + tnizer.j();
						}
						if (next.EndsWith(")"))
						{
							// W gets the index just past the first '(' and the index of the final
							// character.
							System.String arguments = ColumnDefinitionBuilder.W(next, next.IndexOf("(") + 1, next.Length - 1);
							this.commands = new FindQuery(list, arguments);
						}
						else
						{
							throw new DataAccessException("ShellCmdParser", NameUtil.aa("The command '{0}' is missing closing symbol ')'.", new System.String[] {next}));
						}
					}
					else
					{
						// A token seen after find(...) has been parsed leads here, so find must be
						// the last call in the text.
						if (this.commands != null)
						{
							throw new DataAccessException("ShellCmdParser", "Only the find command is currently supported.");
						}
						list.Add(next);
					}
				}
			}

			if (this.commands == null)
			{
				throw new DataAccessException("ShellCmdParser", "Only the find command is currently supported.");
			}
		}

		public QueryBase GetQuery()
		{
			QueryBase Result = this.commands;
			return Result;
		}

		/// <summary>
		/// Splits at commas that are outside any braces, counting only '{' and '}' and not brackets
		/// or quotes. "{a:1,b:2},{c:1}" gives "{a:1,b:2}" and "{c:1}"; null gives an empty array.
		/// </summary>
		public static System.String[] SplitArguments(System.String instrc)
		{
			int topBracketCount = 0;
			ItemList<System.String> returnList = new ItemList<System.String>();

			TextBuilder sb = new TextBuilder();
			for (int j = 0; instrc != null && j < instrc.Length; j ++)
			{
				char ch = instrc[j];
				if (ch == '{')
				{
					topBracketCount ++;
				}

				if (ch == '}')
				{
					topBracketCount --;
				}

				if (',' == ch && 0 == topBracketCount)
				{
					returnList.Add(sb.ToString());
					sb.K(0);
				}
				else
				{
					sb.tx(ch);
				}
			}
			// A trailing empty piece is dropped, so "x," yields only "x".
			if (sb.f() > 0)
			{
				returnList.Add(sb.ToString());
			}
			System.String[] answer = returnList.M(typeof (System.String));
			return answer;
		}
	}

	internal abstract class QueryBase
	{
		protected internal ItemList<System.String> fields;

		protected internal QueryBase(ItemList<System.String> fields)
		{
			this.fields = fields;
		}

		public ItemList<System.String> GetFields()
		{
			ItemList<System.String> Result = fields;
			return Result;
		}
	}

	/// <summary>
	/// Holds the parsed find arguments, both defaulting to "{}" when missing.
	/// </summary>
	internal sealed class FindQuery : QueryBase
	{
		private System.String projection;
		private System.String filter;

		public FindQuery(ItemList<System.String> fields, System.String arguments) : base(fields)
		{
			projection = "{}";
			filter = "{}";
			// The first argument becomes projection and the second filter. With one argument only
			// projection changes, and any parts beyond two are ignored.
			System.String[] parts = ShellCommandParser.SplitArguments(arguments);
			if (parts != null)
			{
				if (parts.Length > 1)
				{
					projection = parts[0];
					filter = parts[1];
				}
				else if (parts.Length > 0)
				{
					projection = parts[0];
				}
			}
		}

		public FindQuery(ItemList<System.String> fields, System.String projection, System.String filter) : base(fields)
		{
			this.projection = projection;
			this.filter = filter;
		}

		public System.String GetProjection()
		{
			System.String Result = projection;
			return Result;
		}

		public System.String GetFilter()
		{
			System.String Result = filter;
			return Result;
		}
	}

	internal sealed class FindCommandBuilder : SchemaReader
	{
		protected internal FindCommandBuilder(MongoConnection2 connection, System.String baseCommand, QueryBase commands) : base(connection, baseCommand)
		{
		}

		/// <summary>
		/// A plain command text yields no columns here; only ReadRowsWithFilter produces metadata.
		/// </summary>
		protected internal override ColumnInfo[] ReadRows(System.String tableOrViewName, System.String commandText)
		{
			ColumnInfo[] result = new ColumnInfo[0];
			return result;
		}

		/// <summary>
		/// Anything other than a FindQuery yields an empty array. Otherwise it picks a reader by
		/// the field list and passes it the fields joined with Options.PeriodsSeparator as the
		/// command text.
		/// </summary>
		protected internal override ColumnInfo[] ReadRowsWithFilter(System.String tableOrViewName, System.Object commands)
		{
			if (!(commands is FindQuery))
			{
				ColumnInfo[] Result = new ColumnInfo[0];
				return Result;
			}

			FindQuery findCommand = (FindQuery) commands;

			SchemaReader command;
			// IndexedRecordLoader is chosen when GetFields().G() exceeds 1, otherwise
			// ChildNodeProvider; the current Handler is copied over when one is set.
			if (findCommand.GetFields().G() > 1)
			{
				command = new IndexedRecordLoader(Context, DatabaseName);
			}
			else
			{
				command = new ChildNodeProvider(Context, DatabaseName);
			}

			if (Handler != null)
			{
				command.SetHandler(Handler);
			}

			System.String commandText = NameUtil.TY(Options.PeriodsSeparator, findCommand.GetFields().M(typeof(System.String)));
			ColumnInfo[] rsmd = command.ReadRows(tableOrViewName, commandText);
			return rsmd;
		}
	}

	/// <summary>
	/// Parses incoming bytes into a tree through QueryTreeBuilder, which calls back into this
	/// object. Each finished top-level document is turned into one row with one slot per select
	/// root.
	/// </summary>
	internal sealed class DocumentWriter : ResponseFeeder, BsonCallbacks
	{
		private readonly QueryTreeBuilder collectedValues;

		private readonly PathNode[] selectExpressions;

		protected internal DocumentWriter(ConnectionSettings properties, IMessageQueue queue, PathNode[] selectExpressions) : base(properties, queue)
		{
			this.collectedValues = new QueryTreeBuilder(this);
			this.selectExpressions = selectExpressions;
		}

		public override void Feed(byte[] fragment, int begin, int totalBytes)
		{
			this.collectedValues.Feed(fragment, begin, totalBytes);
		}

		public void OnToken(System.String nestedFieldName)
		{
		}

		/// <summary>
		/// A null name marks the end of a top-level document; calls with a name are nested fields
		/// and are ignored.
		/// </summary>
		public void PopNode(System.String firstLevelFieldName)
		{
			if (firstLevelFieldName != null)
				return;

			int rowCount = this.collectedValues.GetChildren().G();
			// The document just finished is the last child collected so far.
			QueryNode currentRow = this.collectedValues.GetChildren().iJ(rowCount - 1);

			System.Object[] formatted = new System.Object[selectExpressions.Length];

			PathNode[] rootsArray = this.selectExpressions;
			for (int j = 0; j < rootsArray.Length; j ++)
			{
				PathNode aRoot = rootsArray[j];
				NodeValueHelpers.FillValue(formatted, currentRow, aRoot, context.StrictMode, context.SerializeDateTimeAsUnixTs);
			}

			this.batchTarget.Enqueue(formatted);

			// Clearing and removing the finished row stops the builder from keeping every row that
			// has already been enqueued.
			currentRow.Children.Clear();
			this.collectedValues.GetChildren().Remove(currentRow);
		}

		public void OnMarker(int a, System.String text)
		{
		}

		public void PushNode(System.String key, int pos)
		{
		}
	}

	/// <summary>
	/// Holds one path tree per selected item, where array position i matches the item's position in
	/// the clause.
	/// </summary>
	internal sealed class RowSet
	{
		public readonly PathNode[] rows;

		private RowSet(PathNode[] specRoots)
		{
			this.rows = specRoots;
		}

		/// <summary>
		/// Each item of wClause.it() becomes a tree whose root Index is i. The root Index is set
		/// here because ParseDelimited leaves its own root at -1.
		/// </summary>
		public static RowSet Create(CacheScope wClause, ConnectionSettings properties)
		{
			PathNode[] roots = new PathNode[wClause.it().B()];

			for (int i = 0; i < roots.Length; i ++)
			{
				ColumnDefinition item = wClause.it().X(i);
				PathNode wSpecRoot = null;

				// A ColumnExpression2 whose A() passes the TF check against "DOCUMENT" gets a
				// single "$ROOT" leaf keyed by its W() instead of a parsed path.
				if (((object) item is ColumnExpression2) && NameUtil.TF("DOCUMENT", item.A()))
				{
					//document(p.user.id,p.name,p.format,avg(o.amount) avg,sum(o.amount) sum)
					wSpecRoot = new PathNode();
					wSpecRoot.Value = "$ROOT";
					wSpecRoot.Index = i;
					wSpecRoot.IsLeaf = true;
					wSpecRoot.Key = item.W();
				}
				else
				{
					// Only the first character of PeriodsSeparator is used as the segment
					// delimiter.
					wSpecRoot = PathNode.ParseDelimited(item.A(), item.W(), ",", properties.PeriodsSeparator[0]);
					wSpecRoot.Index = i;
				}

				roots[i] = wSpecRoot;
			}

			RowSet Result = new RowSet(roots);
			return Result;
		}
	}

	/// <summary>
	/// Cursor over the outer result's Pending rows, reading each cell by column name and converting
	/// it from text.
	/// </summary>
	internal sealed class IndexedColumnReader : IRecordCursor
	{
		private readonly QueryResult outerInstance;

		public static readonly System.String IndexKey = "index";

		public static readonly System.String CodeKey = "code";

		public static readonly System.String ErrorMessageKey = "errmsg";

		private int columnCount = 0;
		/// <summary>
		/// Starts before the first row, so MoveNext must succeed before any value is read.
		/// </summary>
		private int currentRow = - 1;

		protected internal IndexedColumnReader(QueryResult outerInstance)
		{
			this.outerInstance = outerInstance;
			// The count of Pending rows is captured at construction and GetResultIndex returns
			// that count even if Pending changes later.
			columnCount = outerInstance.Pending.G();
		}

		public bool MovePrevious()
		{
			bool Result = false;
			return Result;
		}

		public bool MoveNext()
		{
			bool Result = (currentRow + 1) < outerInstance.Pending.G();
			if (Result)
			{
				currentRow ++;
			}
			return Result;
		}

		public bool MoveAbsolute(int pos)
		{
			bool Result = false;
			return Result;
		}

		public void Close()
		{
		}

		public ColumnInfo[] GetColumns()
		{
			ColumnInfo[] result = outerInstance.Items;
			return result;
		}

		public object GetValue(int i)
		{
			ColumnInfo aResultSetMetaData = outerInstance.Items[i];
			object o = GetTypedValue(i, aResultSetMetaData.p());
			return o;
		}

		public object GetTypedValue(int index, int jdbcType)
		{
			// Reads the row at currentRow; the column name comes from the metadata's X() passed
			// through NameUtil.qk, and 255 is passed to the converter with the requested type.
			IPropertyBag row = outerInstance.Pending.iJ(currentRow);
			ColumnInfo rsmd = outerInstance.Items[index];

			System.String colName = NameUtil.qk(rsmd.X());

			System.String rawString = row.cg(colName);
			object answer = ValueConverter.avf.C(rawString, jdbcType, 255);
			return answer;
		}

		public int GetColumnCount()
		{
			int count = outerInstance.Items.Length;
			return count;
		}

		public int GetResultIndex()
		{
			int n = this.columnCount;
			return n;
		}

		public void SetOptions(FilterSpec props)
		{
		}
	}
}
