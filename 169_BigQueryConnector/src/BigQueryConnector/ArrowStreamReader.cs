/*
 * Reads framed messages from a byte window. ReadBlock moves the single cursor, _position, past
 * each message's length prefix, metadata and body, and returns the metadata table together with
 * the body's offset and length. LoadDictionaries turns a schema message into a SchemaTable, and
 * BuildBatch needs that schema to read a later batch message.
 */
using System;

namespace BigQueryConnector
{
	internal class ArrowStreamReader {
		private int _length;
		private int _position;
		private int _offset;
		private byte[] _buffer;
		private NameMap<long, ValueVector> _dictionaries;

		/// <summary>
		/// A null buffer gets length 0, and ReadBlock then returns null for it.
		/// </summary>
		public ArrowStreamReader(byte[] buffer) : this(buffer, 0, buffer == null ? 0 : buffer.Length) {
		}

		public ArrowStreamReader(byte[] buffer, int offset, int length) {
			_position = 0;
			_length = length;
			_buffer = buffer;
			_offset = offset;
		}

		public TypeHolder ReadBlock() {
			if (_buffer == null) {
				return null;
			}
			if (!HasRemaining()) {
				return null;
			}
			// A prefix of -1 means the metadata length sits in the next 4 bytes; any other prefix
			// is the length itself, so both framings are accepted.
			int prefix = LittleEndianReader.WP(_buffer, _offset + _position);
			_position += 4;
			int metadataLength;
			if (prefix == -1) {
				metadataLength = LittleEndianReader.WP(_buffer, _offset + _position);
				_position += 4;
			} else {
				metadataLength = prefix;
			}
			// A zero metadata length ends the stream and yields null.
			if (metadataLength == 0) {
				return null;
			}
			if (!HasRemaining()) {
				return null;
			}
			int rootOffset = LittleEndianReader.WP(_buffer, _offset + _position);
			TypeTable message = new TypeTable(rootOffset + _offset + _position, _buffer);
			int version = message.ReadShort();
			if (version == 0 || version > 4) {
				throw new BigQueryException("ArrowReader", "Received metadata with an incompatible version number. Version: [" + version + "]");
			}
			// The body follows the metadata. With _offset 0, _position 8 after the prefixes,
			// metadataLength 120 and bodyLength 64, the body starts at 128 and the cursor ends at
			// 192.
			int bodyStart = -1;
			int bodyLength = (int)message.ReadLong();
			if (bodyLength > 0) {
				bodyStart = _offset + _position;
				_position += bodyLength;
			}
			_position += metadataLength;
			return new TypeHolder(message, bodyStart + metadataLength, bodyLength);
		}

		public SchemaTable LoadDictionaries(TypeTable message) {
			FlatTable header = message.ReadNested();
			SchemaTable schema = new SchemaTable(header.tableOffset, header.data, message.ReadShort());
			int count = schema.ReadFieldsCount();
			for (int i = 0; i < count; i++) {
				FieldEntry field = schema.GetField(i);
				LongTable dictionary = field.ReadMetadataTable();
				if (dictionary != null) {
					if (_dictionaries == null) {
						_dictionaries = new NameMap<long, ValueVector>();
					}
					long id = dictionary.ReadLongValue();
					ArrowTypeBase type = ArrowTypeBase.Create(field);
					_dictionaries.X(id, type.CreateArrowType());
				}
			}
			return schema;
		}

		public BatchBuilder BuildBatch(TypeTable message, int bodyOffset, int bodyLength, SchemaTable schema) {
			FlatTable header = message.ReadNested();
			BatchBuilder batch = new BatchBuilder(header.tableOffset, header.data, schema.GetSchemaOffset());
			batch.SetSize(bodyOffset, bodyLength);
			batch.BuildBatch(schema);
			return batch;
		}

		/// <summary>
		/// ReadBlock checks _buffer for null first, because this method dereferences it.
		/// </summary>
		public bool HasRemaining() {
			bool result = true;
			if (_position >= _length) {
				result = false;
			}
			if (_offset + _length > _buffer.Length) {
				result = false;
			}
			return result;
		}
	}
}
