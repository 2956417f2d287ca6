/*
 * Stack of NodeWriter frames indexed by top, which is -1 when the stack is empty. Push creates
 * each frame with the current indent, format and escape settings. The bulk methods apply one call
 * to every frame from bottom to top, so all open frames receive the same events.
 */
using System.Security;
using System.Security.Cryptography;
using EvdeFen.Sql;

namespace QueryRewriting
{
	internal class ParseFrameStack
	{
		private ColumnList<NodeWriter> frames;
		private int top = -1;

		private bool indent = true;

		private OutputFormat format = default(OutputFormat);

		private bool escape = false;

		public ParseFrameStack() { frames = new ColumnList<NodeWriter>(); this.top = -1; }

        public bool IsEmpty() { bool b = this.top < 0; return b; }

        public int GetDepth() { int b = this.top + 1; return b; }
	
        public void Push(string name) { frames.Add(new NodeWriter(name, indent, format, escape)); this.top++; }

        /// <summary>
        /// The top frame is flushed before it is removed at index top.
        /// </summary>
        public void Pop() { this.frames.k(this.top).Flush(); frames.E(this.top); this.top--; }

        public bool IsCurrentSet() { bool b = frames.k(this.top).IsTopLevel(); return b; }

        public string CurrentValue() { string b = frames.k(this.top).GetName(); return b; }

        public string CurrentText() { string b = frames.k(this.top).ToString(); return b; }

        public void SetOnAll(string value) { for (int i = 0; i <= this.top; i++) frames.k(i).BeginObject(value); }

        public void FlushAll() { for (int i = 0; i <= this.top; i++) frames.k(i).EndObject(); }

        public void ApplyToAll(string value) { for (int i = 0; i <= this.top; i++) frames.k(i).BeginProperty(value, escape); }

        public void CloseAll() { for (int i = 0; i <= this.top; i++) frames.k(i).CloseNode(); }

        public void UpdateAll(string name, string value) { for (int i = 0; i <= this.top; i++) frames.k(i).AddPair(name, value); }
    }
}
