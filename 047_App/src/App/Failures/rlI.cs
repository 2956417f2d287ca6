using System;

namespace App.Failures
{
	/// <summary>
	/// XML 公用解析类。
	/// </summary>
	internal sealed class XmlFragmentBuilder
	{
		/// <summary>
		/// 解析源字符串。
		/// </summary>
		private string source = "";
		
		/// <summary>
		/// 属性键值对。
		/// </summary>
		private CommentMap<string, string> attributes = new CommentMap<string, string>();
		
		/// <summary>
		/// 读取到的所有数据。
		/// </summary>
		private XmlBuilder content = new XmlBuilder();
		
		/// <summary>
		/// 配置DIY返回正确的XML头。
		/// </summary>
		private string prefix = "";
		
		/// <summary>
		/// 配置DIY返回正确的XML尾。
		/// </summary>
		private string suffix = "";
		
		/// <summary>
		/// 解析Header存储数据文档Header数据。
		/// </summary>
		private string header = "";
		
		/// <summary>
		/// 判断是否读取到了根节点。
		/// </summary>
		private bool active = false;
		
		/// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="text">解析源字符串。</param>
		public XmlFragmentBuilder(string text)
		{
			source = text;
		}
		
		/// <summary>
		/// 读取根的属性。
		/// </summary>
		/// <returns>方法返回值：读取根的属性。</returns>
		public bool IsActive()
		{
			return active;
		}
		
		/// <summary>
		/// 设置根属性读取状态。
		/// </summary>
		/// <param name="value">根属性读取状态。为true表示已经读取了，否则没有读取。</param>
		public void SetActive(bool value)
		{
			active = value;
		}
		
		/// <summary>
		/// 添加多个属性信息。
		/// </summary>
		/// <param name="lookup">键值对。</param>
		public void AddReplacements(StringLookup lookup)
		{
			for (int i = 0; i < lookup.h(); i++) {
				// Later keys overwrite earlier ones only as far as CommentMap.w allows.
				attributes.w(lookup.U(i), lookup.T(i));
			}
		}
		
		/// <summary>
		/// 添加解析的字符串。
		/// </summary>
		/// <param name="text">需要添加的字符串。</param>
		public void Append(string text)
		{
			content.Bn(text);
		}
		
		/// <summary>
		/// 设置解析Header存储数据文档Header数据。
		/// </summary>
		/// <param name="value">解析Header存储数据文档Header数据。</param>
		public void SetPrefix(string value)
		{
			prefix = value;
		}
		
		/// <summary>
		/// 设置解析XML的尾的值。
		/// </summary>
		/// <param name="value">解析XML的尾的值。</param>
		public void SetSuffix(string value)
		{
			suffix = value;
		}
		
		/// <summary>
		/// 目前读取到得所有字符串。
		/// </summary>
		/// <returns>目前读取到得所有字符串。</returns>
		public string GetContent()
		{
			string tsRet = content.ToString();
			return tsRet;
		}
		
		/// <summary>
		/// 得到修补后的字符串。
		/// </summary>
		/// <returns>方法返回值：得到修补后的字符串。</returns>
		public string GetFullText()
		{
			// Prefix and suffix are empty by default, so without setters this equals GetContent.
			string tsRet = prefix + GetContent() + suffix;
			return tsRet;
		}
		
		/// <summary>
		/// 获取DIY里面的属性。
		/// </summary>
		/// <param name="key">属性标签。</param>
		/// <returns>指定的属性。</returns>
		public string Lookup(string key)
		{
			string str;
			
			// A missing key returns an empty string, never null, so callers cannot tell an absent
			// attribute from an empty one.
			if (attributes.q(key)) {
				str = attributes.b(key);
			} else {
				str = "";
			}
			
			return str;
		}
	}
	
	/// <summary>
	/// XML标签字节读取器。
	/// </summary>
	internal sealed class TagReader
	{
		/// <summary>
		/// 原始字节数据。
		/// </summary>
		private byte[] data;
		
		/// <summary>
		/// 起始位置。
		/// </summary>
		private int position = 0;
		
		/// <summary>
		/// 标签初始位置。
		/// </summary>
		private int tagStart = 0;
		
		/// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="bytes">原始字节数据。</param>
		public TagReader(byte[] bytes)
		{
			data = bytes;
		}
		
		/// <summary>
		/// 是否存在“>”。
		/// </summary>
		/// <returns>方法返回值：true表示存在“>”，false表示不存在“>”。</returns>
		public bool ReadTag()
		{
			int length = data.Length;
			byte b;
			
			// Each call resumes where the previous tag ended; position only moves forward.
			if (position >= length) {
				return false;
			} else {
				tagStart = position;
				b = 0;
				while (position < length) {
					b = data[position];
					position++;
					if (b == '>')
						break;
				}
			}
			
			// False means the data ran out before a closing '>'. tagStart then marks the
			// unfinished tail, which GetRemainingBytes can return.
			return b == '>' ? true : false;
		}
		
		/// <summary>
		/// 获取当前标签的文本。
		/// </summary>
		/// <returns>方法返回值：当前标签的文本。</returns>
		public string GetTagText()
		{
			// The text covers the span from tagStart to position, including the closing '>' when
			// one was found.
			string header = StringUtil2.NV(data, tagStart, position - tagStart);
			return header;
		}
		
		/// <summary>
		/// 获取当前标签的字节数据。
		/// </summary>
		/// <returns>方法返回值：数据不以“>”结尾时返回当前标签的字节，否则返回null。</returns>
		public byte[] GetRemainingBytes()
		{
			// Bytes are returned only when the whole buffer does not end with '>', meaning the
			// final tag was cut off. Empty data gives null.
			if (data.Length > 0 && data[data.Length - 1] != '>') {
				byte[] result = new byte[position - tagStart];
				ArrayHelpers.j(data, tagStart, result, 0, position - tagStart);
				return result;
			}
			
			return null;
		}
	}
	
	/// <summary>
	/// 目录解析。
	/// </summary>
	internal sealed class RelationshipReader : XmlElementHandler
	{
		/// <summary>
		/// r:id的值的链表。
		/// </summary>
		private ObjectList ids = null;
		
		/// <summary>
		/// 目录类型列表。
		/// </summary>
		private ObjectList types = null;
		
		/// <summary>
		/// Path属性列表。
		/// </summary>
		private ObjectList targets = null;
		
		/// <summary>
		/// 构造函数。
		/// </summary>
		public RelationshipReader()
		{
			this.ids = new ObjectList();
			types = new ObjectList();
			targets = new ObjectList();
		}
		
		/// <summary>
		/// 重新调用的时候，需要清空关系里面的内容。
		/// </summary>
		public void Clear()
		{
			this.ids.Clear();
			types.Clear();
			targets.Clear();
		}
		
		/// <summary>
		/// 添加关系数据。
		/// </summary>
		/// <param name="id">目录ID。</param>
		/// <param name="type">目录类型。</param>
		/// <param name="path">目录地址。</param>
		public void Add(string id, string type, string path)
		{
			// ids, types and targets are parallel lists and must always grow together. Here and in
			// OnStartElement, each Relationship adds one entry to all three.
			this.ids.Add(id);
			types.Add(type);
			targets.Add(path);
		}
		
		/// <summary>
		/// 根据关系ID获取路径。
		/// </summary>
		/// <param name="relid">关系ID。</param>
		/// <returns>指定ID 的Path。</returns>
		public string GetTargetById(string relid)
		{
			// An empty or null id fails fast with error 501, and so does an id that is not found;
			// these lookups never return null.
			if (StringUtil2.TU(relid)) {
				throw new ProcessingException(501, "The sheet relationship Id is null or empty.");
			}
			
			for (int i = 0; i < this.ids.O(); i++) {
				if (PathUtil.w(relid, (string)this.ids.a(i))) {
					return (string)targets.a(i);
				}
			}
			
			throw new ProcessingException(501, "Target of relationship cannot be found: " + relid + ".");
		}
		
		/// <summary>
		/// 给出关系ID，返回其文件类型。
		/// </summary>
		/// <param name="relid">关系ID。</param>
		/// <returns>关系ID类型。</returns>
		public string GetTypeById(string relid)
		{
			if (StringUtil2.TU(relid)) {
				throw new ProcessingException(501, "The sheet relationship Id is null or empty.");
			}
			
			for (int i = 0; i < this.ids.O(); i++) {
				if (PathUtil.w(relid, (string)this.ids.a(i))) {
					return (string)types.a(i);
				}
			}
			
			throw new ProcessingException(501, "Target of relationship cannot be found: " + relid + ".");
		}
		
		/// <summary>
		/// 根据目录类型获取对应的目录路径。
		/// </summary>
		/// <param name="type">目录类型。</param>
		/// <returns>指定类型的目录。</returns>
		public string GetTargetByType(int type)
		{
			for (int i = 0; i < types.O(); i++) {
				if (ToTypeCode((string)types.a(i)) == type) {
					return (string)targets.a(i);
				}
			}
			
			// No match returns an empty string, not an exception as in the id lookups. With
			// duplicates, the first match in reading order wins.
			return "";
		}
		
		/// <summary>
		/// 根据目录类型获取所有的属于该类型的目录。
		/// </summary>
		/// <param name="type">目录类型。</param>
		/// <returns>指定类型的目录列表。</returns>
		public ObjectList GetIdsByType(int type)
		{
			ObjectList tsFromType = new ObjectList();
			
			for (int i = 0; i < types.O(); i++) {
				if (ToTypeCode((string)types.a(i)) == type) {
					tsFromType.Add(targets.a(i));
				}
			}
			
			return tsFromType;
		}
		
		/// <summary>
		/// 根据索引获取关系ID。
		/// </summary>
		/// <param name="index">关系ID的索引。</param>
		/// <returns>指定索引的关系ID。</returns>
		public string GetIdAt(int index)
		{
			return (string)this.ids.a(index);
		}
		
		/// <summary>
		/// 关系数量。
		/// </summary>
		/// <returns>方法返回值：关系数量。</returns>
		public int GetCount()
		{
			return this.ids.O();
		}
		
		/// <summary>
		/// 根据relid在关系类型里面取得对应的关系数据。
		/// </summary>
		/// <param name="index">关系ID的索引。</param>
		/// <param name="type">关系类型。</param>
		/// <returns>返回指定ID的关系。</returns>
		public string GetTargetForType(int index, int type)
		{
			// The index is not bounds-checked here; the value must lie within GetCount.
			return ToTypeCode((string)types.a(index)) == type ? (string)targets.a(index) : null;
		}
		
		/// <summary>
		/// 给出关系类型，获取内部对应的类型。
		/// </summary>
		/// <param name="type">关系类型。</param>
		/// <returns>方法返回值：整数类型标识。</returns>
		private int ToTypeCode(string type)
		{
			if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments")) {
				return 4;
			} else if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/table")) {
				return 5;
			} else if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings")) {
				return 3;
			} else if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles")) {
				return 1;
			} else if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme")) {
				return 2;
			} else if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing")) {
				return 6;
			} else if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings")) {
				return 7;
			} else if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing")) {
				return 8;
			} else if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart")) {
				return 9;
			} else if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/image")) {
				return 10;
			} else if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/pivotTable")) {
				return 12;
			} else if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/pivotCacheDefinition")) {
				return 13;
			} else {
				// Any relationship type not listed maps to 11, so unrelated types all share that
				// code. There is no code 0.
				return 11;
			}
		}
		
		/// <summary>
		/// 标签解析开始事件。
		/// </summary>
		/// <param name="uri">URI名字。</param>
		/// <param name="localName">标签名字。</param>
		/// <param name="qName">原始标签名字。</param>
		/// <param name="isRoot">是否是根节点。</param>
		protected internal override void OnStartElement(string uri, string localName, string qName, bool isRoot)
		{
			if (localName.Equals("Relationship")) {
				this.ids.Add(base.j("Id"));
				types.Add(base.j("Type"));
				targets.Add(base.j("Target"));
			}
		}
		
		/// <summary>
		/// 标签结束事件。
		/// </summary>
		/// <param name="uri">URI名字。</param>
		/// <param name="localName">标签名字。</param>
		/// <param name="qName">原始标签名字。</param>
		/// <param name="isRoot">是否是根节点。</param>
		protected internal override void OnEndElement(string uri, string localName, string qName, bool isRoot)
		{
			
		}
	}
	
	/// <summary>
	/// 一个Content_Types.xml解析类。
	/// </summary>
	internal class CellReader : XmlElementHandler
	{
		/// <summary>
		/// 类型定义键值对哈希。
		/// </summary>
		private SharedStringTable table;
		
		/// <summary>
		/// 构造函数。
		/// </summary>
		public CellReader()
		{
			table = new SharedStringTable();
		}
		
		/// <summary>
		/// 为打开的Excel里面添加指定的XML文档。
		/// </summary>
		/// <param name="index">指定的XML文档索引。</param>
		/// <returns>存储XML文档的对象。</returns>
		public FontTable GetCell(int index)
		{
			FontTable item = table.GetItem(index);
			return item;
		}
		
		/// <summary>
		/// 通过XML路径获取添加的XML文档的索引。
		/// </summary>
		/// <param name="path">XML的路径。</param>
		/// <returns>方法返回值：返回添加的XML文档的索引。</returns>
		public int GetIndex(string path)
		{
			int index = table.AddItem(path);
			return index;
		}
		
		/// <summary>
		/// 获取添加过的XML文档内容。
		/// </summary>
		/// <returns>方法返回值：添加过的XML文档内容。</returns>
		public string GetCurrentText()
		{
			string text = table.BuildSharedStringsXml();
			return text;
		}
		
		/// <summary>
		/// 清空Content_Types.xml。
		/// </summary>
		public void Reset()
		{
			table.ClearItems();
		}
		
		/// <summary>
		/// 动态添加XML文档集合长度。
		/// </summary>
		/// <param name="n">添加个数。</param>
		public void Advance(int n)
		{
			table.SetCharset(n);
		}
		
		/// <summary>
		/// Default标签解析事件。
		/// </summary>
		/// <param name="uri">URI属性。</param>
		/// <param name="localName">标签名。</param>
		/// <param name="qName">任意元素名。</param>
		/// <param name="isRoot">是否是根节点。</param>
		protected internal override void OnStartElement(string uri, string localName, string qName, bool isRoot)
		{
			// The current attributes are re-attached on every element event so the table reads
			// values for the element now being parsed.
			table.AttachStringLookup(O());
			table.OnStartElement(localName);
		}
		
		/// <summary>
		/// Override标签解析事件。
		/// </summary>
		/// <param name="uri">URI属性。</param>
		/// <param name="localName">标签名。</param>
		/// <param name="qName">任意元素名。</param>
		/// <param name="isRoot">是否是根节点。</param>
		protected internal override void OnEndElement(string uri, string localName, string qName, bool isRoot)
		{
			table.AttachStringLookup(O());
			table.OnEndElement(localName, base.h());
		}
	}
}
