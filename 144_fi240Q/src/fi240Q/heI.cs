/*
 * Record-batch table that is bound to a schema: binding creates one column per field and hands
 * each column the node and buffer descriptors it owns. Nodes and buffers are consumed in order
 * through nodeIndex and bufferIndex, depth first through child fields, so fields must be bound in
 * schema order. Dictionary-encoded fields are grouped by dictionary id, apart from the plain
 * columns. Q must run before binding, because buffer descriptors capture the body offset when they
 * are created.
 */
#pragma warning disable

namespace fi240Q
{
	internal class heI : hAN
	{
		private int metadataVersion;

		private int bodyOffset;

		private int bodyLength;

		/// <summary>
		/// Maps a plain field's name to its position in columns.
		/// </summary>
		private FMP<string, int> fieldIndexes;

		private FMP<long, hdF> dictionaryFieldIndexes;

		/// <summary>
		/// For each dictionary id, the columns of every field that uses that dictionary;
		/// dictionaryFieldIndexes maps their names to positions in the same list.
		/// </summary>
		private FMP<long, OGI<hsd>> dictionaryColumns;

		private int bufferIndex;

		private int nodeIndex;

		private OGI<hsd> columns;

		public heI(int offset, byte[] data, int version) : base(offset, data)
		{
			this.bufferIndex = 0;
			this.nodeIndex = 0;
			this.columns = new OGI<hsd>();
			this.metadataVersion = version;
		}

		public void Q(int offset, int length)
		{
			this.bodyOffset = offset;
			this.bodyLength = length;
		}

		public void v(hAY schema)
		{
			this.fieldIndexes = new FMP<string, int>();
			int count = schema.n();
			for (int index = 0; index < count; index++)
			{
				heB field = schema.w(index);
				het type = het.T(field);
				hAZ encoding = field.j();
				if (encoding != null)
				{
					hAN indexType = encoding.C();
					if (indexType == null)
					{
						// When there is no index type, the column uses the type built by
						// hee.T(true, 32).
						type = hee.T(true, 32);
					}
					else
					{
						type = hee.Q(indexType);
					}
					if (this.dictionaryColumns == null)
					{
						this.dictionaryColumns = new FMP<long, OGI<hsd>>();
						this.dictionaryFieldIndexes = new FMP<long, hdF>();
					}
					hsd column = type.T();
					this.Bind(field, type, column);
					// A later field with the same id is appended to that id's list, so its
					// position is the list length before the add.
					if (this.dictionaryColumns.ContainsKey(encoding.g()))
					{
						hdF names = this.dictionaryFieldIndexes.u(encoding.g());
						OGI<hsd> list = this.dictionaryColumns.u(encoding.g());
						names.L(field.F(), list.fU());
						list.Add(column);
					}
					else
					{
						OGI<hsd> list = new OGI<hsd>();
						hdF names = new hdF();
						names.L(field.F(), list.fU());
						list.Add(column);
						this.dictionaryFieldIndexes.T(encoding.g(), names);
						this.dictionaryColumns.T(encoding.g(), list);
					}
				}
				else
				{
					hsd column = type.T();
					this.Bind(field, type, column);
					this.fieldIndexes.T(field.F(), this.columns.fU());
					this.columns.Add(column);
				}
			}
		}

		/// <summary>
		/// Works like v for a name/type schema; no child fields are bound, because Bind receives no
		/// field table.
		/// </summary>
		public void o(hAL schema)
		{
			this.fieldIndexes = new FMP<string, int>();
			int count = schema.u();
			for (int index = 0; index < count; index++)
			{
				het type = schema.o(index);
				hsd column = type.T();
				this.Bind(null, type, column);
				this.fieldIndexes.T(schema.T(index), this.columns.fU());
				this.columns.Add(column);
			}
		}

		public hsd m(int index)
		{
			return this.columns.US(index);
		}

		public long D()
		{
			int offset = this.B(4);
			// Version 1 stores this count in 4 bytes, and later versions in 8.
			return (this.metadataVersion != 1 ? (offset != 0 ? hAF.r(this.X, offset + this.C) : 0L) : (offset != 0 ? hAF.A(this.X, offset + this.C) : 0));
		}

		public heO y(int index)
		{
			int vector = this.B(6);
			return (vector == 0 ? null : new heO(this.v(vector) + index * this.NodeSize(), this.X, this.metadataVersion));
		}

		public hAs j(int index)
		{
			int vector = this.B(8);
			return (vector != 0 ? new hAs(this.v(vector) + index * this.BufferSize(), this.bodyOffset, this.X, this.metadataVersion) : null);
		}

		/// <summary>
		/// Example: if the first field's layout needs 3 buffers, it takes node 0 and buffers 0 to
		/// 2, and the next field starts at node 1 and buffer 3. Children are bound right after
		/// their parent, matched by index to the columns from Kl(), and they consume the entries
		/// that follow.
		/// </summary>
		private void Bind(heB field, het type, hsd column)
		{
			OGI<hAs> buffers = new OGI<hAs>();
			hst layout = hst.D(type);
			heO node = this.y(this.nodeIndex);
			this.nodeIndex++;
			int bufferCount = layout.v();
			for (int index = 0; index < bufferCount; index++)
			{
				int position = this.bufferIndex + index;
				buffers.Add(this.j(position));
			}
			this.bufferIndex += bufferCount;
			column.fO(node, buffers);
			if (field != null)
			{
				int childCount = field.Q();
				OGI<hsd> children = column.Kl();
				for (int index = 0; index < childCount; index++)
				{
					heB child = field.B(index);
					hsd childColumn = children.US(index);
					het childType = het.T(child);
					this.Bind(child, childType, childColumn);
				}
			}
		}

		/// <summary>
		/// These entry sizes must match the offsets that hAs and heO read for each version.
		/// </summary>
		private int BufferSize()
		{
			return (this.metadataVersion == 1 || this.metadataVersion == 2 ? 24 : 16);
		}

		private int NodeSize()
		{
			return (this.metadataVersion != 1 ? 16 : 8);
		}
	}
}
