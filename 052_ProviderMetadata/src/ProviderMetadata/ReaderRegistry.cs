/*
 * Keeps opened JSON readers in a static table keyed by string handles and lists the entries found
 * at paths inside a reader. Handles come from a shared counter, and access to the table goes
 * through a single lock object. GetEntries and GetCurrentName move the reader's cursor, then
 * always move it back to where it was before they return.
 */
using System;

namespace ProviderMetadata
{

	/// <summary>
	/// Keeps opened JSON readers by handle and lists their entries.
	/// </summary>
	internal class ReaderRegistry {

		// modes of operation
		internal const int XMODE_FILE_READ = 1;
		internal const int XMODE_DATA_READ = 2;
		
		/// <summary>
		/// A lock object that guards idCounter and readerHandles.
		/// </summary>
		private static object locker = new object();
		private static int idCounter = 0;
		private static NameValueMap readerHandles = new NameValueMap();

		/// <summary>
		/// The reader is opened outside the lock; only the choice of handle and the insert are
		/// locked.
		/// </summary>
		public static string RegisterReader(ActionContext getOp, int type, string json) {
			object reader = OpenJson(getOp, type, json);
			string handle;
			lock (locker) {
				handle = GetNotUsedHandle();
				readerHandles.G(handle, reader);
			}
			return handle;
		}

		/// <summary>
		/// Throws for a null or unknown handle, so releasing the same handle twice fails the second
		/// time.
		/// </summary>
		public static void ReleaseHandle(string handle) {
			if (handle != null && readerHandles.ContainsKey(handle)) {
				lock (locker) {
					readerHandles.Remove(handle);
				}
			} else {
				throw new OperationException("The handle '" + handle + "' is invalid.");
			}
		}

		/// <summary>
		/// Returns the reader of the given handle, or opens the uri of the
		/// operation when no handle is given.
		/// </summary>
		public static xyv GetHandle(ActionContext getOp, string handle) {
			// A given handle must map to an xyv reader. With no handle, a reader is opened fresh
			// from 'uri' and is not registered.
			object json;
			if (!StringUtil.Jf(handle)) {
				json = FindReader(handle);
				if (json is xyv) {
					return ((xyv) json);
				} else {
					throw new OperationException("The mode is not matched. " + "The handle is not a valid EJSON handle.");
				}
			}
			return ((xyv) OpenFromUri(getOp, XMODE_FILE_READ));
		}

		private static object OpenFromUri(ActionContext getOp, int type) {
			string uri = getOp.uq(getOp.uO("uri"));
			object json;
			if (!StringUtil.Jf(uri)) {
				
				try {
					json = OpenJson(getOp, type, uri);
				} catch (ConnectorException e) {
					throw e;
				} catch (System.Exception e) {
					throw new OperationException("Opening the XML file failed. " + StringUtil.Ph(e));
				}
			} else {
				throw new OperationException("The attribute handle or uri is required by the current operation.");
			}
			return json;
		}

		/// <summary>
		/// The mode decides whether the string is read as a file location or as the JSON text
		/// itself; any other mode fails.
		/// </summary>
		private static object OpenJson(ActionContext getOp, int type, string uri) {
			try {
				TextSourceReader jsonReaderApi = new TextSourceReader(uri);
				jsonReaderApi.e("StringProcessingOptions=3");
				jsonReaderApi.o(true);
				if (type == XMODE_FILE_READ) {
					
					// File reads need the operation's 'connection' value to be a ConnectionBase.
					ConnectionBase conn = (ConnectionBase) getOp.uF("connection");
					conn.Q(oxe.ehe, "JsonRead");
					jsonReaderApi.i(uri);
				} else if (type == XMODE_DATA_READ) {
					jsonReaderApi.T(uri);
				} else {
					throw new OperationException("Unknown open mode");
				}
				jsonReaderApi.V();
				jsonReaderApi.h();
				return jsonReaderApi;
			} catch (ConnectorException f) {
				throw f;
			} catch (System.Exception e) {
				throw new OperationException("Opening the Json file failed. " + StringUtil.Ph(e));
			}
		}

		/// <summary>
		/// Starts from the next counter value and skips any value already in use, for example 0
		/// gives "1". Taking the lock again inside RegisterReader works because C# locks are
		/// re-entrant.
		/// </summary>
		private static string GetNotUsedHandle() {
			lock (locker) {
				string handle = null;
				while (handle == null || readerHandles.ContainsKey(handle)) {
					handle = "" + ++idCounter;
				}
				return handle;
			}
		}

		/// <summary>
		/// A null or unknown handle throws an error instead of returning null.
		/// </summary>
		private static object FindReader(string handle) {
			lock (locker) {
				if (handle != null && readerHandles.ContainsKey(handle)) {
					return readerHandles.a(handle);
				}
				throw new OperationException("The handle '" + handle + "' is invalid.");
			}
		}

		/// <summary>
		/// Lists the entries found at the given path of the reader.
		/// </summary>
		/// <param name="reader"> </param>
		/// <param name="uri"> The path to list. </param>
		public static IndexedList<FileEntry> GetEntries(xyv reader, string uri) {
			IndexedList<FileEntry> files = new IndexedList<FileEntry>();
			if (reader == null) {
				throw new OperationException("Reader must be set");
			}
			// Saves the cursor so the finally block can restore it, even after AddArrayEntries
			// leaves the cursor on the last child.
			string current = reader.rY();
			try {
				// An empty or missing path returns an empty list.
				if (!StringUtil.Jf(uri) && reader.Hk(uri)) {
					reader.Hc(uri);
					if (uri.EndsWith("/")) {
						//1.get children of current
						int childrenCount = reader.P();
						// A single child is listed as array items [1], [2], and so on. Otherwise
						// each child is visited in turn.
						if (childrenCount == 1) {
							AddArrayEntries(files, reader, uri);
						} else {
							int arraySize = reader.U();
							if (arraySize > 0) {
								for (int index = 0; index < arraySize; index++) {
									FileEntry entry = new FileEntry();
									string childName = reader.V(index);
									reader.Hc(childName);
									entry.SetName(reader.rd());
									entry.SetFolder(reader.n());
									entry.SetPath(reader.rI());
									entry.SetDisplayName(reader.rY());
									files.Add(entry);
									reader.Hc("..");
								}
							} else {
								// A node without children is listed as one entry named "@".
								FileEntry entry = new FileEntry();
								entry.SetName("@");
								entry.SetFolder(reader.n());
								entry.SetPath(reader.rI());
								entry.SetDisplayName(reader.rY());
								files.Add(entry);
							}
						}
					} else {
						// A path without a trailing "/" is listed as one entry for the node
						// itself, with the requested path as its display name.
						FileEntry entry = new FileEntry();
						entry.SetName(reader.rd());
						entry.SetFolder(reader.n());
						entry.SetPath(reader.rI());
						entry.SetDisplayName(uri);
						files.Add(entry);
					}
				}
			} finally {
				reader.Hc(current);
			}
			return files;
		}

		/// <summary>
		/// Adds an entry for each indexed child found below the given path.
		/// </summary>
		/// <param name="files"> </param>
		/// <param name="reader"> </param>
		/// <param name="currentCursorPosition"> </param>
		private static void AddArrayEntries(IndexedList<FileEntry> files, xyv reader, string currentCursorPosition) {
			// Indexes start at 1, and the loop stops at the first index whose path does not exist.
			int index = 1;
			while (true) {
				string childName = BuildIndexPath(currentCursorPosition, index);
				if (reader.Hk(childName)) {
					reader.Hc(childName);
					FileEntry entry = new FileEntry();
					string arrayIndex = "[" + index + "]";
					entry.SetName(arrayIndex);
					entry.SetFolder(reader.n());
					entry.SetPath(reader.rI());
					entry.SetDisplayName(reader.rY());
					files.Add(entry);
				} else {
					break;
				}
				index++;
			}
		}

		/// <summary>
		/// Builds the path of the indexed child below the given path.
		/// </summary>
		/// <param name="currentCursorPosition"> </param>
		/// <param name="index"> </param>
		/// <returns> </returns>
		private static string BuildIndexPath(string currentCursorPosition, int index) {
			string nextParentJsonPath;
			// Both forms give the same result: "/a/" with index 2 gives "/a/[2]", and "/a" also
			// gives "/a/[2]".
			if (currentCursorPosition.EndsWith("/")) {
				nextParentJsonPath = currentCursorPosition + "[" + index + "]";
			} else {
				nextParentJsonPath = currentCursorPosition + "/[" + index + "]";
			}
			return nextParentJsonPath;
		}

		/// <param name="reader"> </param>
		/// <param name="uri"></param>
		/// <returns> String </returns>
		public static string GetCurrentName(xyv reader, string uri) {
			// Returns null when the path is empty or not found, and restores the cursor in either
			// case.
			if (reader == null) {
				throw new OperationException("Reader must be set");
			}
			string current = reader.rY();
			try {
				if (!StringUtil.Jf(uri) && reader.Hk(uri)) {
					reader.Hc(uri);
					return reader.rI();
				}
			} finally {
				reader.Hc(current);
			}
			return null;
		}
	}
}
