/*
 * Downloads one binlog file to disk as a side effect of reading a result header. The constructor
 * takes the target folder and file name from the query parameters and joins them into an output
 * path. Initialize must then supply the charset registry and packet queue; until the queue is set,
 * ReadResultHeader returns -1 and does nothing. ReadResultHeader checks the first packet, streams
 * event packets into the file until an end packet or a rotate event, and marks the download done.
 * The row and column overrides report nothing, so callers see an empty result.
 */
namespace Archiving {
	internal class BinlogDownloader : ResultSetCursor2 {
		public BinlogDownloader(BinlogSession session, ConnectionHandler handler, ItemList2<QueryParameter2> parameters) : base(session, handler) {
			string downloadFolder = null;
			QueryParameter2 parameter;
			// Parameters are scanned in order, so a later match overwrites an earlier one. A
			// parameter that never matches leaves its value null.
			using (ItemEnumerator<QueryParameter2> enumerator = parameters.GetEnumerator()) {
				while (enumerator.MoveNext()) {
					parameter = enumerator.Current;
					if (StringUtil.ContainsItem(parameter.GetName(), "download_folder")) {
						downloadFolder = parameter.GetValueText();
					}
					else if (StringUtil.ContainsItem(parameter.GetName(), "binlog_filename")) {
						binlogFileName = parameter.GetValueText();
					}
				}
			}
			
			this.downloadFolder = downloadFolder;
			outputPath = StringUtil.CombinePath(downloadFolder, binlogFileName);
		}
		
		private string downloadFolder;
		
		/// <summary>
		/// Resolves both paths to absolute form and requires the path to start with the folder plus
		/// a trailing separator. Without the separator, a folder "logs" would also admit "logs2/x".
		/// A file name such as "../x" resolves above the folder and fails. A null or empty folder
		/// stands for the current directory, and the match ignores case.
		/// </summary>
		private static bool IsInsideFolder(string folder, string path) {
			string baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
			string separator = System.IO.Path.DirectorySeparatorChar.ToString();
			if (!baseFull.EndsWith(separator)) {
				baseFull += separator;
			}
			string full = System.IO.Path.GetFullPath(path);
			return full.StartsWith(baseFull, System.StringComparison.OrdinalIgnoreCase);
		}
			
		private static ParameterInfo2[] columns;
		public static ParameterInfo2[] GetColumns2() {
			// Built on the first call and cached in a static field that every instance shares. The
			// four descriptors have ordinals 0 to 3 and names prefixed "binlog.", and two of them
			// match the parameter names the constructor looks for.
			if (columns == null) {
				string groupName = "SYS_COM_BINLOG_DUMP";
				string prefix = "binlog.";
				columns = new ParameterInfo2[] {
					new ParameterInfo2(0, prefix + "server_id", null, null, groupName, "server_id", 1, 11, 10, 0, 0, false, true, "INTEGER", null, null),
					new ParameterInfo2(1, prefix + "binlog_filename", null, null, groupName, "binlog_filename", 1, 16, 128, 128, 0, false, true, "VARCHAR", null, null),
					new ParameterInfo2(2, prefix + "binlog_pos", null, null, groupName, "binlog_pos", 1, 11, 10, 0, 0, false, true, "INTEGER", null, null),
					new ParameterInfo2(3, prefix + "download_folder", null, null, groupName, "download_folder", 1, 16, 128, 128, 0, false, true, "VARCHAR", null, null),
				};
			}
			return columns;
		}
			
		private CharsetRegistry charsets;
		private PacketQueue packetQueue;
		public override void Initialize(CharsetRegistry registry, PacketQueue queue) {
			charsets = registry;
			packetQueue = queue;
		}
			
		private string binlogFileName;
		private string outputPath;
		public override int ReadResultHeader() {
			// After a finished download, or before Initialize, nothing is read.
			if (packetQueue == null || downloaded)
				return -1;
			
			byte[] header = packetQueue.ReadChunk(true);
			int packetType = PacketProtocol.GetPacketType(header, 0);
			// The download starts only when the first packet has type 0. Type 255 is decoded as an
			// error packet and rethrown with its display text; any other type fails with a hex
			// dump of the packet.
			if (packetType != 0) {
				if (packetType == 255) {
					// Error.
					ErrorPacket error;
					try {
						error = PacketCodec.ReadHandshake(new PacketReader(header), charsets.GetFlags(), charsets.GetServerEncoding());
					}
					catch (ProtocolException ex) {
						throw ExceptionFactory.WrapWithOption(ex, ErrorCode.Object);
					}
					
					throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.Object, 0, error.ToDisplayString()));
				}
				else {
					throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("Unknown packet header, content: {0}.", new object[] { StringUtil.ToHexString(header) }).WithCode(ErrorCode.Object).WithSubcode(0).Build());
				}
			}
			
			// Write to the file.
			BinlogStream stream = null;
			int extraCount = 0;
			int extraSize = 0;
			try {
				// This check sits inside the try, so its error also goes through the catch below
				// and is rewrapped with the file name.
				if (outputPath == null || !IsInsideFolder(downloadFolder, outputPath)) {
					throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("Invalid Binlog file name: {0}.", new object[] { this.binlogFileName }).WithCode(ErrorCode.Object).WithSubcode(0).Build());
				}
				stream = new BinlogStream(outputPath);
				// The magic bytes are written before any event data.
				stream.WriteHeader(binlogMagic);
				
				byte[] binlog;
				// Each chunk is handed to WriteChunk before it is inspected. Type 0 chunks are
				// appended without their first five bytes, type 254 ends the file, and any other
				// type aborts the download.
				while ((binlog = packetQueue.ReadChunk(true)) != null) {
					packetQueue.WriteChunk(binlog);
					if (PacketProtocol.GetPacketType(binlog, 0) == 0) {
						stream.Write(binlog, 5, binlog.Length - 5);
						// The chunks that follow are only counted and sized for the log below;
						// none of them is written to the file.
						if (binlog[9] == 4) {
							// The last packet is included in the 'ROTATE' packet, and we break the loop if the 'ROTATE' packet is read.
							while ((binlog = packetQueue.ReadChunk(false)) != null) {
								extraCount++;
								extraSize += binlog.Length;
							}
							break;
						}
					}
					else if (PacketProtocol.GetPacketType(binlog, 0) == 254) {
						break;
					}
					else {
						throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("Unknown packet type, content: {0}.", new object[] { StringUtil.ToHexString(binlog) }).WithCode(ErrorCode.Object).WithSubcode(0).Build());
					}
				}
			}
			catch (System.Exception ex) {
				// Every failure inside the try, including stream I/O errors, becomes one error
				// that carries the binlog file name and the original message.
				throw ExceptionFactory.ConvertException(ex, MessageTranslator.CreateException("Failed to download the Binlog file, file name: {0}, error: {1}.", new object[] { this.binlogFileName, StringUtil.GetExceptionMessage(ex) }).WithCode(ErrorCode.Object).WithSubcode(0).Build());
			}
			finally {
				if (AppHost.GetInstance().GetLogger() != null) {
					AppHost.GetInstance().GetLogger().Log(1, LogEntry.SourceGeneral, "[SYS_COM_BINLOG_DUMP] Download succeeded, file: " + this.binlogFileName, new object[] {  });
					if (extraCount > 0) {
						// Not an error, could be ignored.
						AppHost.GetInstance().GetLogger().Log(1, LogEntry.SourceGeneral, "[SYS_COM_BINLOG_DUMP] There are some other packets after the ROTATE event, packet count: " + extraCount + ", total size: " + extraSize, new object[] {  });
					}
				}
				
				// The stream is closed whether or not the write loop finished.
				if (stream != null) {
					stream.Close();
				}
			}
			
			// Reached only when no exception escaped, so after a failure the flag stays false.
			downloaded = true;
			return -1;
		}
		
		private bool downloaded;
		
		private static byte[] binlogMagic = new byte[] { 0xfe, (byte)'b', (byte)'i', (byte)'n' }; // pattern: {0xFE, 'b', 'i', 'n'}
			
		/// <summary>
		/// This override and those after it return false, null, zero or an empty array, because
		/// this cursor writes a file rather than producing rows.
		/// </summary>
		public override bool ReadNextRow() {
			bool result = false;
			return result;
		}
			
		public override bool MoveAbsolute(int position) {
			bool result = false;
			return result;
		}
			
		public override void CloseCursor() {
			base.CloseCursor();
		}
			
		public override ColumnDefinition[] GetColumns() {
			ColumnDefinition[] result = new ColumnMetadata[0];
			return result;
		}
			
		public override object GetValue(int index) {
			object result = null;
			return result;
		}
			
		public override object GetValueAt(int row, int index) {
			object result = null;
			return result;
		}
			
		public override int GetColumnCount() {
			int result = 0;
			return result;
		}
			
		public override int GetRowsAffected() {
			int result = 0;
			return result;
		}
			
		public override void OnStatusChanged(CreateProvider provider) {
		}
	}
}
