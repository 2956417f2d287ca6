/*
 * Rewrites an existing archive. The constructor opens an ArchiveReader on the source, and an
 * update runs OpenOutput, CopyFolders, AddNewItems and FinishArchive in that order, either through
 * UpdateArchive or split as Prepare then FinishUpdate. CopyFolders keeps, re-encodes or drops each
 * existing folder according to the callback's flags. FinishArchive writes the header, closes the
 * reader and copies the result to the archive file, and the writer, output file and temp stream
 * fields created in OpenOutput are cleared there.
 */
using System;

namespace Archiving {
	internal sealed class UpdateSession {
		private ArchiveStream archiveStream;

		private ArchiveReader reader;

		private UpdateCallback callback;

		private string path;

		private ArchiveWriter writer;

		private OutputArchiveFile outputFile;

		private TempFileStream tempStream;

		public UpdateSession(ArchiveStream base_, string str) {
			this.archiveStream = base_;
			reader = new ArchiveReader(base_, str);
			reader.Open();
		}

		public void UpdateArchive(UpdateCallback request, string str) {
			callback = request;
			path = str;
			this.OpenOutput();
			CopyFolders();
			this.AddNewItems();
			this.FinishArchive();
		}

		public ItemInfo CreateItemInfo(bool use, int num, string str, int num2, DataStream stream, long num3, long num4, int num5) {
			return ItemInfoFactory.Create(writer, path, callback, use, num, str, num2, stream, num3, num4);
		}

		public void Prepare(UpdateCallback request, string str) {
			callback = request;
			path = str;
			this.OpenOutput();
			CopyFolders();
		}

		public void FinishUpdate() {
			this.AddNewItems();
			this.FinishArchive();
		}

		public void Run(UpdateCallback request, string str) {
			this.UpdateArchive(request, str);
		}

		/// <summary>
		/// Prefers a temp stream from the output file; only when none is available does the writer
		/// target the output file directly, and FinishArchive checks which case applies to finish
		/// the header.
		/// </summary>
		private void OpenOutput() {
			outputFile = new OutputArchiveFile(path);
			tempStream = outputFile.CreateTempStream();
			if (tempStream != null) {
				writer = new ArchiveWriter(tempStream, callback, path);
			}
			else {
				writer = new ArchiveWriter(outputFile.GetWriteStream(), callback, path);
			}
			writer.Begin();
		}

		/// <summary>
		/// Per folder, num counts items that are not new data and are dropped, num2 counts
		/// existing-flagged items, and num3 sums their filled-in sizes.
		/// </summary>
		private void CopyFolders() {
			for (int i = 0; i < reader.Folders.Count(); i++) {
				FolderInfo newFolder = new FolderInfo();
				FolderInfo folder = reader.Folders.Get(i);
				int num = 0;
				int num2 = 0;
				long num3 = 0L;
				for (int j = 0; j < folder.ItemIndexes.Count(); j++) {
					int num4 = folder.ItemIndexes.Get(j);
					if (!callback.IsNewData(num4)) {
						num++;
						continue;
					}
					ItemInfo item = (ItemInfo) reader.Items.Get(num4).Clone();
					writer.Items.Add(item);
					newFolder.ItemIndexes.Add(writer.Items.Count() - 1);
					if (!callback.IsFolderItem(num4)) {
						continue;
					}
					num2++;
					callback.FillItemInfo(item);
					num3 += item.Size;
				}
				// A folder whose items are all dropped is left out of the new archive.
				if (num == folder.ItemIndexes.Count()) {
					continue;
				}
				// Coder infos, and later unpack sizes, are copied in reverse order of the source
				// lists.
				for (int num5 = folder.CoderInfos.Count() - 1; num5 >= 0; num5--) {
					newFolder.CoderInfos.Add(folder.CoderInfos.Get(num5));
				}
				newFolder.BindPairs.AddRange(folder.BindPairs);
				// Any dropped or existing-flagged item forces a decode and re-encode: the folder
				// is unpacked into folderFile through the callback's source sink, then packed
				// again with fresh coders.
				if (num2 != 0 || num != 0) {
					OutputArchiveFile folderFile = new OutputArchiveFile(path);
					callback.SetSourceFolder(folderFile);
					FolderUnpackSink lzmaDecoder = new FolderUnpackSink(folder, reader.Items, callback);
					ArchiveReader.InitFolderCoders(folder, i, callback, false, "");
					ArchiveReader.DecodeFolder(folder, folder.PackStreams, path, archiveStream, lzmaDecoder);
					callback.SetSourceFolder(null);
					// Example: 500 decoded bytes plus a num3 of 200 give a size of 700; a size of
					// 0 skips writing the folder.
					folderFile.SetSize(folderFile.GetSize() + num3);
					if (folderFile.GetSize() == 0) {
						continue;
					}
					for (int j = 0; j < newFolder.CoderInfos.Count(); j++) {
						Coder coder = Coder.CreateCoder(newFolder.CoderInfos.Get(j), true);
						newFolder.Coders.Add(coder);
						if (!(coder is AesCoder)) {
							continue;
						}
						AesCoder aesCoder = (AesCoder) coder;
						// The key name comes from the folder's first item, and the callback store
						// lets folders with the same name share one derived key.
						string text = callback.GetItemName(folder.ItemIndexes.Get(0));
						aesCoder.SetCodecName(text);
						byte[] array = callback.LoadProperty(text);
						if (array == null) {
							try {
								aesCoder.DeriveKey();
							}
							catch (System.Security.Cryptography.CryptographicException ex) {
								throw new ProtocolException(ex);
							}
							callback.SaveProperty(text, aesCoder.GetKey());
						}
						else {
							aesCoder.SetKey(array);
						}
					}
					callback.SetCurrentFolder(folderFile);
					FolderPackSource packSource = new FolderPackSource(newFolder, writer.Items, callback);
					// packSource is closed even when WriteFolder throws.
					try {
						writer.WriteFolder(newFolder, packSource, path, null);
					}
					finally {
						packSource.Close();
					}
					callback.SetCurrentFolder(null);
					continue;
				}
				if (num != 0) {
					continue;
				}
				// With every item kept unchanged the packed bytes are copied as they are, and
				// unpack sizes, CRC and pack streams are carried over without decoding.
				try {
					CopyPackStreams(reader, writer, folder.PackStreams);
				}
				catch (System.IO.IOException ex) {
					throw new ProtocolException(ex);
				}
				for (int num5 = folder.UnpackSizes.Count() - 1; num5 >= 0; num5--) {
					newFolder.UnpackSizes.Add(folder.UnpackSizes.Get(num5));
				}
				newFolder.UnpackCrc = folder.UnpackCrc;
				newFolder.HasUnpackCrc = folder.HasUnpackCrc;
				newFolder.PackStreams.AddRange(folder.PackStreams);
				writer.Folders.Add(newFolder);
				writer.PackSizes.AddRange(newFolder.PackStreams);
			}
		}

		private void AddNewItems() {
			for (int i = 0; i < reader.Items.Count(); i++) {
				ItemInfo item = reader.Items.Get(i);
				if (!item.IsDeleted() && callback.IsNewData(i)) {
					ItemInfo copy = (ItemInfo) item.Clone();
					callback.FillItemInfo(copy);
					writer.AddItem(copy);
				}
			}
		}

		private void FinishArchive() {
			writer.WriteHeader(reader.Properties, reader.Attributes, reader.GetHeaderFlags());
			reader.Close();
			// Without a temp stream the start header is patched into the output buffer at byte
			// offset 8; with one, the output size is taken from the temp stream's length.
			if (tempStream == null) {
				byte[] array = outputFile.GetHeaderBuffer();
				byte[] header = writer.GetStartHeader();
				ArrayUtil.Copy(header, 0, array, 8, header.Length);
			}
			if (tempStream != null) {
				try {
					outputFile.SetSize(tempStream.GetLength());
				}
				catch (System.IO.IOException ex) {
					throw new ProtocolException(ex);
				}
				tempStream = null;
			}
			// The output is copied to the archive file before the output file and writer are
			// closed.
			callback.CopyStreamToSource(outputFile);
			outputFile.Close();
			outputFile = null;
			writer.Close();
			writer = null;
		}

		/// <summary>
		/// Copies each pack stream in 1024-byte reads until Read returns 0 or less.
		/// </summary>
		private static void CopyPackStreams(ArchiveReader source, ArchiveWriter target, PackStreamList streams) {
			byte[] array = new byte[1024];
			for (int i = 0; i < streams.Count(); i++) {
				PackStreamInfo info = streams.Get(i);
				PackStreamReader input = source.OpenPackStream(info);
				while (true) {
					int num = input.Read(array, 0, array.Length);
					if (num <= 0) {
						break;
					}
					target.WritePackData(array, 0, num, false);
				}
			}
		}
	}
}
