/*
 * Archiving helpers: a row reader that hides or tracks one column and builds per-row key strings,
 * an upsert statement builder, file I/O that can prefix a fixed header and encrypt or decrypt
 * content, and a job executor that retries failed requests. On the file path, OpenForRead checks
 * IsProtectedFile and WrapForRead skips the header before decrypting, while writes emit the header
 * and wrap the target in EncryptingStream2. That stream encrypts buffered 8192-byte chunks and
 * only finishes the cipher on Close. RetryingExecutor keeps a single attempt until Configure sets
 * its retry budget and wait time from the connection.
 */
#region

using System;

#endregion

namespace Archiving
{
	/// <summary>
	/// Wraps another CacheReader, records the largest value seen in the tracked column while rows
	/// are read, and optionally builds a key string from the named key columns of the current row.
	/// </summary>
	internal class KeyedRowReader : CacheReader
	{
		private BatchOptions options;

		private CacheReader inner;

		private ColumnDefinition[] columns;

		private bool hideTrackedColumn;

		private object maxValue;

		private string[] keyColumns;

		private int[] keyIndexes;

		private HtmlWriter keyBuilder;

		/// <summary>
		/// Index of the tracked column in the inner reader's columns; -1 when no column matched.
		/// </summary>
		private int trackedIndex = -1;

		/// <summary>
		/// Selects how tracked values are compared in UpdateMaxValue; DetectValueType may replace
		/// this starting value.
		/// </summary>
		private int valueType = 6;

		private bool buildKey = false;

		public KeyedRowReader(CacheReader reader, BatchOptions batchOptions, bool hideTracked)
		{
			inner = reader;
			options = batchOptions;
			hideTrackedColumn = hideTracked;

			// Key building is enabled only when options.bdy is set, the tracked column is not
			// hidden and at least one key column name is given.
			if (options.bdy && !hideTrackedColumn && batchOptions.e != null && batchOptions.e.Length > 0)
			{
				keyColumns = batchOptions.e;
				keyIndexes = new int[keyColumns.Length];
				keyBuilder = new HtmlWriter();
				FindKeyColumns();
				buildKey = true;
			}

			// FindTrackedColumn must run before DetectValueType, which reads trackedIndex to pick
			// the column precision.
			FindTrackedColumn();
			DetectValueType();
		}

		public bool HasCurrentRow()
		{
			var result = inner.HasCurrentRow();

			return result;
		}

		public bool ReadRow()
		{
			var result = inner.ReadRow();

			// The maximum is updated only after a row was actually read and a tracked column
			// exists.
			if (trackedIndex > -1 && result)
			{
				// trackedIndex refers to the inner reader's columns, so the inner reader is
				// queried directly and no hidden-column shift applies.
				var value = inner.GetValueSlice(trackedIndex, valueType);
				UpdateMaxValue(value);
			}

			if (buildKey && result)
			{
				keyBuilder.pv(0);

				// Key values are read as type 16, cast to string and joined with ",,"; for key
				// columns holding 1 and x this row appends 1, ",,", x.
				for (var i = 0; i < keyIndexes.Length; i++)
				{
					keyBuilder.pF((string) inner.GetValueSlice(keyIndexes[i], 16));
					if (i < keyIndexes.Length - 1) keyBuilder.pF(",,");
				}
			}

			return result;
		}

		public bool IsNull(int index)
		{
			var result = inner.IsNull(index);

			return result;
		}

		public void Close()
		{
			inner.Close();
		}

		/// <summary>
		/// The column list is computed once and then cached. When hiding, the array is one shorter
		/// than the source, so the tracked column is expected to have been found.
		/// </summary>
		public ColumnDefinition[] GetColumns()
		{
			if (columns == null)
				if (hideTrackedColumn)
				{
					var source = inner.GetColumns();
					// Example: with four source columns and trackedIndex 1, the loop copies source
					// columns 0, 2 and 3 into a three-element array.
					var array = new ColumnDefinition[source.Length - 1];
					var num = 0;
					var num2 = 0;

					while (num < source.Length)
					{
						if (num == trackedIndex)
						{
							num++;
							continue;
						}

						array[num2++] = source[num];
						num++;
					}

					columns = array;
				}
				else
				{
					columns = inner.GetColumns();
				}

			var result = columns;

			return result;
		}

		public object GetValue(int index)
		{
			// Maps a visible index to the inner index by skipping the hidden column; with
			// trackedIndex 1, visible 0 stays 0 and visible 1 reads source column 2.
			if (hideTrackedColumn && index >= trackedIndex) index++;

			var result = inner.GetValue(index);

			return result;
		}

		public object GetValueSlice(int index, int type)
		{
			if (hideTrackedColumn && index >= trackedIndex) index++;

			var result = inner.GetValueSlice(index, type);

			return result;
		}

		public int GetRowCount()
		{
			var result = inner.GetRowCount();

			return result;
		}

		public int GetFieldCount()
		{
			var result = inner.GetFieldCount();

			// Hiding removes exactly one column, matching the shorter array built by GetColumns.
			if (hideTrackedColumn) result--;

			return result;
		}

		public void ApplyFilter(CreateProvider provider)
		{
			inner.ApplyFilter(provider);
		}

		public object GetMaxValue()
		{
			// Null until a non-null tracked value has been read.
			var result = maxValue;

			return result;
		}

		public string GetKeyString()
		{
			string result;

			// Null when key building was not enabled; otherwise the key built during the most
			// recent ReadRow.
			if (keyBuilder == null)
				result = null;
			else
				result = keyBuilder.ToString();

			return result;
		}

		private void DetectValueType()
		{
			// When options.bdy is set, tracked values are always read and compared as strings.
			if (options.bdy)
			{
				valueType = 16;
			}
			else
			{
				// Otherwise the tracked column's precision becomes the type; without a tracked
				// column the starting value stays.
				if (trackedIndex > -1) valueType = inner.GetColumns()[trackedIndex].Precision();
			}
		}

		private void FindTrackedColumn()
		{
			// Picks the first column that matches options.s, checking each column's default
			// expression before its alias, and stops at that match.
			var array = inner.GetColumns();
			var i = 0;

			while (i < array.Length)
			{
				if (array[i].DefaultExpression() != null && StringUtil.ContainsItem(options.s, array[i].DefaultExpression()))
				{
					trackedIndex = i;
					break;
				}

				if (StringUtil.ContainsItem(options.s, array[i].AliasName()))
				{
					trackedIndex = i;
					break;
				}

				i++;
			}
		}

		private void UpdateMaxValue(object value)
		{
			// Null values never change the maximum.
			if (value == null) return;
			// Values of type 5 are converted through dG before storing or comparing; a boxed
			// DateTime is wrapped in DateTimeValue so type 6 comparisons can cast it.
			if (valueType == 5)
			{
				var dateValue = (DateTimeValue) value;
				value = dG.q(dateValue.wK());
			}
			else if (value is DateTime)
			{
				value = new DateTimeValue((DateTime) value);
			}

			// The first non-null value becomes the maximum without comparison.
			if (maxValue == null)
			{
				maxValue = value;
				return;
			}

			if (valueType == 6)
			{
				var num = ((DateTimeValue) value).ap((DateTimeValue) maxValue);
				if (num > 0) maxValue = value;
			}
			else if (valueType == 5)
			{
				var num2 = ((dG) value).O((dG) maxValue);
				if (num2 > 0) maxValue = value;
			}
			else if (valueType == 12)
			{
				if ((long) value > (long) maxValue) maxValue = value;
			}
			else if (valueType == 11)
			{
				if ((int) value > (int) maxValue) maxValue = value;
			}
			else
			{
				// Any other type leaves the maximum unchanged.
				if (valueType != 16) return;
				var text = (string) value;
				var text2 = (string) maxValue;

				// Hex strings replace the maximum only when both have the 0x prefix, equal length
				// and the new one compares greater with string.CompareTo; values of different
				// lengths are never compared.
				if ((text.StartsWith("0x") && text2.StartsWith("0x")))
				{
					if (text.Length == text2.Length && text.CompareTo(text2) > 0)
						maxValue = value;
				}
				else if (text.StartsWith("mysql_cdc") && text2.StartsWith("mysql_cdc"))
				{
					var array = NM.f(text2);
					var array2 = NM.f(text);
					var num3 = array2[1].CompareTo(array[1]);
					if (num3 == 0)
					{
						var num4 = StringUtil.Nc(array[2], 0);
						var num5 = StringUtil.Nc(array2[2], 0);
						if (num5 > num4) maxValue = value;
					}
					else if (num3 > 0)
					{
						maxValue = value;
					}
				}
				else if (StringUtil.BE(text) && StringUtil.BE(text2) && StringUtil.Nk(text, long.MinValue) > StringUtil.Nk(text2, long.MinValue))
				{
					maxValue = value;
				}
			}
		}

		/// <summary>
		/// For each key name, stores the index of the first source column whose alias matches; a
		/// key name with no match keeps the array's default index 0.
		/// </summary>
		private void FindKeyColumns()
		{
			var array = inner.GetColumns();
			var i = 0;

			while (i < keyColumns.Length)
			{
				var j = 0;

				while (j < array.Length)
				{
					if (StringUtil.ContainsItem(keyColumns[i], array[j].AliasName()))
					{
						keyIndexes[i] = j;
						break;
					}

					j++;
				}

				i++;
			}
		}
	}

	/// <summary>
	/// Insert command for UPSERT statements that chooses between single-row, bulk and general
	/// insert modes.
	/// </summary>
	internal class UpsertStatementBuilder : InsertCommand
	{
		/// <summary>
		/// Order matters: Z runs first, bya is set only when ProcessValues succeeds, optional
		/// validation follows, and the insert mode is resolved last.
		/// </summary>
		public override void Prepare()
		{
			Z();

			if (ProcessValues()) bya = qP();

			if (!u.GetSettings().TT() && byd) ValidateTableOperation();

			insertMode = ResolveInsertMode();
		}

		protected internal override int DetermineInsertMode(IVisitContext context, SqlStatement2 statement)
		{
			int value;
			if (statement is UpdateStatement)
			{
				var update = (UpdateStatement) statement;
				var rows = update.O();

				// Non-update statements and updates with at most one row use mode 0. Otherwise a
				// "General" insert-mode setting gives 3, then bulk support gives 1, and anything
				// else gives 2.
				if (rows.L() <= 1)
					value = 0;
				else
					value = StringUtil.ContainsItem("General", u.GetStringSetting(ContextKey.InsertMode)) ? 3 : IsBulkInsert() ? 1 : 2;
			}
			else
			{
				value = 0;
			}

			return value;
		}

		public override void Validate()
		{
			base.Validate();

			// Throws when l is set, the Bit3 operation flag is absent and a target is present on
			// bxy.
			if (l && !u.HasOperationFlag(OperationFlags.Bit3) && bxy.NP() != null)
				throw H("UpsertStatement", "UPSERT");
		}

		protected internal override bool IsBulkInsert()
		{
			// Bulk requires BULK_UPSERT among the supported operations and no "General"
			// insert-mode setting, so mode 3 and mode 1 never both apply.
			var result = StringUtil.NQ(u.GetSupportedOperations(bxy.H()), "BULK_UPSERT") &&
			             !StringUtil.ContainsItem("General", u.GetStringSetting(ContextKey.InsertMode));

			return result;
		}

		protected internal override bool HasTargetRow()
		{
			var result = bxy != null && bxy.NP() != null && bxy.NP().D() != null;

			return result;
		}

		protected internal override ObjectName GetTargetTable()
		{
			ObjectName result;

			// Uses the same null chain as HasTargetRow before casting the target to QueryBlock.
			if (bxy != null && bxy.NP() != null && bxy.NP().D() != null)
				result = ((QueryBlock) bxy.NP().D()).NN();
			else
				result = null;

			return result;
		}

		protected internal override string BuildInsertSelectSql(BufferList<Clause> cols, ColumnDefinition[] columnDefinitions)
		{
			// Builds an update statement over bya and the given columns, attaches a ColumnNode
			// source over NameValidator.Z(bya) with the same columns, and renders it to SQL
			// through a DriverProvider.
			var statement = new UpdateStatement(null);
			statement.uv(bya);
			statement.ua(cols);
			var source = new ColumnNode(null);
			source.uv(NameValidator.Z(bya));
			source.ua(cols);
			statement.K(source);

			var provider = DriverProvider.Qm();
			provider.K(statement);
			var result = provider.QW();

			return result;
		}
	}

	internal class ProtectedFileIO
	{
		private static Object syncRoot = new Object();

		/// <summary>
		/// Fixed bytes written before protected content; IsProtectedFile compares a file's first
		/// bytes against them.
		/// </summary>
		public static byte[] ProtectionHeader = new byte[8]
		{
			0, 82, 83, 66, 69, 78, 67, 0
		};

		public static bool IsProtectedFile(String path)
		{
			ByteBlob stream = null;

			try
			{
				stream = new CompressionStream(path);
				var bytes = new byte[ProtectionHeader.Length];
				var offset = 0;

				// A single read may return fewer bytes than requested, so reading repeats until
				// the whole header length has arrived.
				while (offset < ProtectionHeader.Length)
				{
					Int32 read;

					try
					{
						read = stream.V(bytes, offset, ProtectionHeader.Length - offset);
					}
					catch (Exception ex)
					{
						throw ExceptionFactory.WrapWithOption(ex, ErrorCode.General);
					}

					// A file shorter than the header is not protected.
					if (read <= 0) return false;

					offset += read;
				}

				for (var i = 0; i < bytes.Length; i++)
					if (ProtectionHeader[i] != bytes[i])
						return false;

				return true;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.General);
			}
			finally
			{
				// Close errors are ignored so they cannot replace the result or the original
				// exception.
				if (stream != null)
					try
					{
						stream.YT();
					}
					catch (Exception)
					{
					}
			}
		}

		private static System.IO.Stream WrapForRead(System.IO.Stream stream, EncryptionKeyHolder keys, int level)
		{
			// Level 2 is plain content with no header; levels 0 and 1 skip the header, which
			// requires a seekable stream.
			if (level != 2)
				try
				{
					stream.Seek(ProtectionHeader.Length, System.IO.SeekOrigin.Begin);
				}
				catch (Exception ex)
				{
					throw ExceptionFactory.WrapWithOption(ex, ErrorCode.General);
				}

			// Level 0 decrypts with keys.key, level 1 with keys.iv, level 2 returns the stream
			// unchanged, and other levels throw.
			switch (level)
			{
				case 0:
					return new DecryptingStream(stream, keys.key);
				case 1:
					return new DecryptingStream(stream, keys.iv);
				case 2:
					return stream;
				default:
					throw ErrorFactory3.I(ErrorCode.General, "Invalid file protection level");
			}
		}

		private static System.IO.Stream WrapForWrite(System.IO.Stream stream, EncryptionKeyHolder keys, int level)
		{
			// Mirrors WrapForRead: non-plain levels write the header first, then wrap the stream
			// for encryption with the same key choice.
			if (level != 2)
				try
				{
					stream.Write(ProtectionHeader, 0, ProtectionHeader.Length);
				}
				catch (Exception ex)
				{
					throw ExceptionFactory.WrapWithOption(ex, ErrorCode.General);
				}

			switch (level)
			{
				case 0:
					return new EncryptingStream2(stream, keys.key);
				case 1:
					return new EncryptingStream2(stream, keys.iv);
				case 2:
					return stream;
				default:
					throw ErrorFactory3.I(ErrorCode.General, "Invalid file protection level");
			}
		}

		public static string ReadStreamText(System.IO.Stream stream, string encodingName)
		{
			System.IO.StreamReader streamReader = null;

			try
			{
				if (!String.IsNullOrEmpty(encodingName))
					streamReader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(encodingName));
				else
					streamReader = new System.IO.StreamReader(stream);

				// Reads everything; closing the StreamReader in finally also closes the passed
				// stream, so callers must not reuse it.
				var result = streamReader.ReadToEnd();

				return result;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.General);
			}
			finally
			{
				if (streamReader != null)
					streamReader.Close();
			}
		}

		public static void WriteStreamText(System.IO.Stream stream, string text, string encodingName)
		{
			System.IO.StreamWriter streamWriter = null;

			try
			{
				if (!String.IsNullOrEmpty(encodingName))
				{
					var encoding = System.Text.Encoding.GetEncoding(encodingName);

					// UTF8 from GetEncoding is replaced with a UTF8Encoding built with false, so
					// no byte-order mark is written.
					if (encoding is System.Text.UTF8Encoding)
						encoding = new System.Text.UTF8Encoding(false);

					streamWriter = new System.IO.StreamWriter(stream, encoding);
				}
				else
				{
					streamWriter = new System.IO.StreamWriter(stream);
				}

				streamWriter.Write(text);
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.General);
			}
			finally
			{
				// Closing the writer flushes it and closes the underlying stream; for an
				// EncryptingStream2 this writes the final cipher block.
				if (streamWriter != null)
					streamWriter.Close();
			}
		}

		public static System.IO.Stream OpenForRead(EncryptionKeyHolder keys, string path, int level)
		{
			try
			{
				// Without encryption keys the file is always read as plain content.
				if (!keys.isEncrypted)
					level = 2;

				// The header decides the mode: a protected file cannot be read at level 2, and a
				// file without the header is read plainly whatever level was requested.
				if (IsProtectedFile(path))
				{
					if (level == 2)
						throw ErrorFactory3.I(ErrorCode.General, "Cannot read protected file in public mode");
				}
				else
					level = 2;

				path = StringUtil.Ra(path);
				System.IO.Stream stream;

				try
				{
					stream = System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read,
					                             System.IO.FileShare.Read);
				}
				catch (Exception ex)
				{
					throw ErrorFactory3.I(ErrorCode.General, "Unable to open file for read: " + StringUtil.GetExceptionMessage(ex));
				}

				var result = WrapForRead(stream, keys, level);

				return result;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.General);
			}
		}

		public static System.IO.Stream OpenWriteStream(IConnectionContext context, string path, int level, bool append)
		{
			try
			{
				// This check runs before the key check, so appending at level 0 or 1 throws even
				// when the keys are not encrypted.
				if (append && level != 2) throw ErrorFactory3.I(ErrorCode.General, "Cannot append to protected files");

				var keys = ConnectionFactory3.eX(context);
				if (!keys.isEncrypted)
					level = 2;

				var files = StringUtil.BQ(context);
				var mode = append ? "fw+" : "fw";
				// Append opens with "fw+" and false, a fresh write with "fw" and true.
				var fileStream = files.gF(path, mode, !append);

				var result = WrapForWrite(fileStream, keys, level);

				return result;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.General);
			}
		}

		public static System.IO.Stream OpenFileStream(EncryptionKeyHolder keys, string path, int level, bool append)
		{
			try
			{
				if (append && level != 2) throw ErrorFactory3.I(ErrorCode.General, "Cannot append to protected files");

				if (!keys.isEncrypted)
					level = 2;

				path = StringUtil.Ra(path);
				System.IO.FileMode fileMode;

				// Create truncates an existing file; append adds to the end. FileShare.None keeps
				// other openers out while the stream is open.
				if (append)
					fileMode = System.IO.FileMode.Append;
				else
					fileMode = System.IO.FileMode.Create;

				var stream = System.IO.File.Open(path, fileMode, System.IO.FileAccess.Write, System.IO.FileShare.None);

				var result = WrapForWrite(stream, keys, level);

				return result;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.General);
			}
		}

		public static string ReadText(EncryptionKeyHolder keys, string path, int level, string encodingName)
		{
			var result = ReadStreamText(OpenForRead(keys, path, level), encodingName);

			return result;
		}

		public static void WriteTextFile(IConnectionContext context, string text, string path, int level, bool append, string encodingName, bool newLine)
		{
			// A newline is added only when appending, so successive appended entries stay on
			// separate lines.
			if (newLine && append) text += Environment.NewLine;

			WriteStreamText(OpenWriteStream(context, path, level, append), text, encodingName);
		}

		public static void WriteProtectedFile(EncryptionKeyHolder keys, string text, string path, int level, bool append, string encodingName, bool newLine)
		{
			if (newLine && append) text += Environment.NewLine;

			WriteStreamText(OpenFileStream(keys, path, level, append), text, encodingName);
		}

		public static string ReadProtectedFile(EncryptionKeyHolder keys, string path, int level)
		{
			var result = ReadText(keys, path, level, null);

			return result;
		}

		public static void WriteTextFileUtf8(IConnectionContext context, string text, string path, int level, bool append)
		{
			WriteTextFile(context, text, path, level, append, "utf-8", true);
		}

		public static void WriteProtectedFileUtf8(EncryptionKeyHolder keys, string text, string path, int level, bool append)
		{
			WriteProtectedFile(keys, text, path, level, append, "utf-8", true);
		}

		public static void WriteProtectedFileWithEncoding(EncryptionKeyHolder keys, string text, string path, int level, bool append, string encodingName)
		{
			WriteProtectedFile(keys, text, path, level, append, encodingName, true);
		}

		/// <summary>
		/// Same result as WriteProtectedFileUtf8: UTF-8 with the newline option on.
		/// </summary>
		public static void WriteProtectedFileDefaultEncoding(EncryptionKeyHolder keys, string text, string path, int level, bool append)
		{
			WriteProtectedFileWithEncoding(keys, text, path, level, append, "utf-8");
		}
	}

	/// <summary>
	/// Read-only stream that pulls ciphertext from source in 8192-byte blocks and decrypts each
	/// block with a CBC/PKCS7 cipher, passing the end-of-stream flag so the last block is
	/// finalized.
	/// </summary>
	internal sealed class DecryptingStream : Ux
	{
		protected internal SymmetricCipher cipher;

		private System.IO.Stream source;

		private bool endOfStream;

		private byte[] readBuffer;

		/// <summary>
		/// Plaintext of the latest block; position is the index of its next unread byte.
		/// </summary>
		private byte[] decrypted;

		private int bufferedCount;

		private int position;

		public DecryptingStream(System.IO.Stream stream, byte[] key)
		{
			source = stream;

			cipher = new SymmetricCipher();
			cipher.dCk("CBC");
			cipher.dCR("PKCS7");
			cipher.dCQ(key);
			cipher.dCY("IncludeIV=true");

			readBuffer = new byte[8192];
		}

		private void FillBuffer()
		{
			bufferedCount = 0;
			// Fills the whole buffer unless the source ends first, in which case endOfStream is
			// set so the next decryption is treated as final.
			while (bufferedCount < readBuffer.Length)
			{
				var num = source.Read(readBuffer, bufferedCount, readBuffer.Length - bufferedCount);
				if (num <= 0)
				{
					endOfStream = true;
					break;
				}

				bufferedCount += num;
			}
		}

		private void DecryptBuffer()
		{
			// A short final block is copied into an exact-size array so the cipher sees only the
			// bytes actually read.
			if (bufferedCount < readBuffer.Length)
			{
				var array = new byte[bufferedCount];
				Clock.n(readBuffer, 0, array, 0, bufferedCount);
				decrypted = cipher.G(array, endOfStream);
			}
			else
			{
				decrypted = cipher.G(readBuffer, endOfStream);
			}

			position = 0;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (count == 0)
				return 0;

			// Returns 0 once the source is exhausted and every decrypted byte has been handed out.
			if (endOfStream && position == decrypted.Length)
				return 0;

			var num = 0;
			// Bytes left over from the previous call are served before any new block is read.
			if (decrypted != null && position < decrypted.Length)
			{
				num = Math.Min(decrypted.Length - position, count - num);
				Clock.n(decrypted, position, buffer, offset, num);
				position += num;
			}

			// Example: a request for 10000 bytes with 3000 left over copies those 3000, then
			// decrypts the next block and copies up to 7000 of it; position keeps any remainder
			// for the next call.
			while (num < count && !endOfStream)
			{
				FillBuffer();
				DecryptBuffer();
				var num2 = Math.Min(decrypted.Length, count - num);
				Clock.n(decrypted, 0, buffer, offset + num, num2);
				position = num2;
				num += num2;
			}

			return num;
		}

		public override void Close()
		{
			source.Close();
			base.Close();
		}
	}

	/// <summary>
	/// Write-only, non-seekable stream that buffers plaintext in 8192-byte chunks, encrypts each
	/// chunk and writes it to target.
	/// </summary>
	internal sealed class EncryptingStream2 : System.IO.Stream
	{
		private SymmetricCipher cipher;

		private System.IO.Stream target;

		private byte[] buffer;

		private int count;

		private bool closed;

		public EncryptingStream2(System.IO.Stream stream, byte[] key)
		{
			target = stream;

			cipher = new SymmetricCipher();
			cipher.dCk("CBC");
			cipher.dCR("PKCS7");
			cipher.dCQ(key);
			cipher.dCY("IncludeIV=true");

			buffer = new byte[8192];
			count = 0;
		}

		private void WriteBuffer(bool final)
		{
			byte[] encrypted;

			// A partial buffer is copied to an exact-size array so only pending bytes are
			// encrypted; count is reset after the ciphertext is written.
			if (count < buffer.Length)
			{
				var array = new byte[count];
				Clock.n(buffer, 0, array, 0, count);
				encrypted = cipher.r(array, final);
			}
			else
			{
				encrypted = cipher.r(buffer, final);
			}

			target.Write(encrypted, 0, encrypted.Length);
			count = 0;
		}

		public override void Write(byte[] data, int offset, int length)
		{
			var num = 0;

			while (num < length)
			{
				// A full buffer is encrypted only when more data needs room, so the last bytes
				// stay pending until Flush or Close.
				if (count == buffer.Length)
				{
					WriteBuffer(false);
				}

				// Example: writing 10000 bytes into an empty buffer copies 8192, encrypts them on
				// the next pass, then leaves 1808 pending.
				var chunk = Math.Min(buffer.Length - count, length - num);
				Clock.n(data, offset + num, buffer, count, chunk);
				count += chunk;
				num += chunk;
			}
		}

		public override void Flush()
		{
			// Encrypts pending bytes as a non-final chunk, so the cipher stream stays open for
			// further writes.
			WriteBuffer(false);
			target.Flush();
		}

		public override void Close()
		{
			// The closed flag makes repeated Close calls do nothing, so the final block is written
			// only once.
			if (closed)
			{
				return;
			}
			closed = true;
			// Only here is the cipher told the data is final, so output is complete only after
			// Close.
			WriteBuffer(true);
			target.Close();
			base.Close();
		}

		public override bool CanRead
		{
			get
			{
				bool result = false;

				return result;
			}
		}

		public override bool CanSeek
		{
			get
			{
				bool result = false;

				return result;
			}
		}

		public override bool CanWrite
		{
			get
			{
				var result = true;

				return result;
			}
		}

		public override long Length
		{
			get { throw new NotSupportedException(); }
		}

		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override int Read(byte[] data, int offset, int length)
		{
			throw new NotSupportedException();
		}
	}

	internal class EmptyHelper
	{
	}

	/// <summary>
	/// Runs a request operation, sleeping and retrying on detailed failures up to maxAttempts, with
	/// a limited second try after certain filtered errors.
	/// </summary>
	internal class RetryingExecutor : IJob
	{
		private int attempt;

		/// <summary>
		/// Milliseconds passed to Thread.Sleep; doubled after failures whose detail subcode is
		/// negative.
		/// </summary>
		private int waitTime;

		private int maxAttempts;

		/// <summary>
		/// Not reset by Execute, so it counts filtered-error retries over the executor's whole life
		/// and stops them after two.
		/// </summary>
		private int authRetries;

		private string operationName;

		private IConfigSource parameters;

		private Exception lastError;

		protected internal EvdeFenConnection logger;

		public RetryingExecutor(string name, IConfigSource values)
		{
			parameters = values;
			operationName = name;
			attempt = 0;
			authRetries = 0;
			maxAttempts = 1;
		}

		public void Execute(IJobContext context)
		{
			var result = false;

			iVq operation = (iVq) context.NS();

			// Each call starts with a full budget of attempts and no error from an earlier call.
			attempt = 0;
			lastError = null;

			while (attempt < maxAttempts)
			{
				LogException error = null;

				try
				{
					RunOperation(operation);

					// Success resets the attempt count and restores the configured wait time for
					// later calls.
					attempt = 0;
					waitTime = RetryPolicy.GetWaitTime(logger);
					result = true;
					break;
				}
				catch (LogException ex)
				{
					if (ExceptionFactory.IsDetailedException(ex))
					{
						error = ex;
					}
					else
					{
						var cause = ExceptionFactory.GetFilteredException(ex);

						// For a filtered cause while fewer than two such retries have run,
						// authentication is refreshed on network errors and the operation runs
						// once more outside the try, so any new error propagates directly.
						if (cause != null && authRetries < 2)
						{
							if (ExceptionFactory.IsNetworkException(cause))
							{
								var connection = new RetryingConnection(logger, null);
								connection.Authenticate(AuthRequestMode.Refresh);
							}

							RunOperation(operation);
							authRetries++;
							result = true;
							break;
						}
						else
						{
							error = ExceptionFactory.GetDetailedException(ex);
							// Errors with no detailed form are rethrown unchanged and are not
							// retried.
							if (error == null) throw;
						}
					}
				}

				if (error == null) continue;

				var delay = ExceptionFactory.GetDetailSubcode(error);

				// A positive subcode becomes the wait time and also carries into later attempts.
				if (delay > 0) waitTime = delay;

				// Sleeping happens before the failure is counted, so the executor also waits after
				// the final failed attempt. Example: maxAttempts 3, wait 1000, negative subcodes:
				// sleeps of 1000, 2000 and 4000, then the last error is thrown.
				System.Threading.Thread.Sleep(waitTime);
				RegisterFailure(error);
			}

			if (!result && lastError != null)
			{
				throw lastError;
			}
		}

		public string GetOperationName()
		{
			var result = operationName;

			return result;
		}

		public void Configure(EvdeFenConnection connection)
		{
			logger = connection;
			waitTime = RetryPolicy.GetWaitTime(logger);
			// The first try is not a retry, so the attempt budget is the retry count plus one.
			maxAttempts = RetryPolicy.GetMaxRetries(logger) + 1;
		}

		private void RunOperation(iVq operation)
		{
			// The request is either a handler object or a name; any other type throws.
			if (operation.R is IRequestHandler)
			{
				RunHandler((IRequestHandler) operation.R, operation);
			}
			else if (operation.R is string)
			{
				RunNamedRequest((string) operation.R, operation);
			}
			else
			{
				throw ErrorFactory3.I(ErrorCode.General, "Unsupported operation.");
			}
		}

		private void RunHandler(IRequestHandler handler, iVq operation)
		{
			operation.n.lE(handler, parameters);
		}

		private void RunNamedRequest(string name, iVq operation)
		{
			// Looks up the request definition by name; an unknown name throws the same error as an
			// unsupported type.
			RequestInfo2 request = operation.bra.X(name);

			if (request == null)
			{
				throw ErrorFactory3.I(ErrorCode.General, "Unsupported operation.");
			}

			// Copies this executor's parameters into the operation's config values, with M(true)
			// before the copy and M(false) after it.
			IConfigSource values = operation.n.YS();
			((BatchItemImpl) values).M(true);
			StringUtil.Wz(parameters, values, false);
			((BatchItemImpl) values).M(false);

			// A request without a category runs from its Location; otherwise a ScriptBlock is
			// built from its description, message and category and written through the operation's
			// writer.
			if (StringUtil.IsBlank(request.Category))
			{
				operation.n.oY(request.Location);
			}
			else
			{
				ScriptBlock script = new ScriptBlock(null);
				WUG writer = ((WVd) operation.n).r();
				script.V(request.Description, request.Message, request.Category, null, null);
				script.pd(writer);
			}
		}

		private void RegisterFailure(LogException ex)
		{
			attempt++;

			// Only a negative detail subcode doubles the wait; zero keeps it and a positive value
			// was already applied by Execute.
			if (ExceptionFactory.GetDetailSubcode(ex) < 0)
			{
				waitTime *= 2;
			}

			lastError = ex;

			if (logger != null)
			{
				logger.WriteLog(2, LogEntry.InfoConnection, MessageTemplates.Format("Retrying the request attempt number [{0}] after finding error: {1}", attempt, StringUtil.GetExceptionMessage(ex)));
			}
		}
	}

	internal class ConnectionFactory2
	{
		/// <summary>
		/// Returns a new BatchItemImpl over an empty RowPayload, with M(true) already applied.
		/// </summary>
		public static IConfigSource CreateConnection()
		{
			var payload = new RowPayload();
			BatchItemImpl item = new BatchItemImpl(payload);
			item.M(true);

			IConfigSource result = item;

			return result;
		}
	}
}
