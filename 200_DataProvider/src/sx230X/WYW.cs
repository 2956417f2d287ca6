using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlTypes;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

using sx230X;

namespace sx230X {
	/// <summary>
	/// Downloads objects to a local folder or returns their content.
	/// </summary>
	internal class WYW : sp {
    /// <summary>
    /// Operation passed to yK; Download reads the stream:FileStream value and writes its outputs
    /// through it.
    /// </summary>
    private dKl context;

    /// <summary>
    /// From the connection property EncodeFilename, default true; when true, Download passes the
    /// name through Ba.iL and skips the containment check and folder creation.
    /// </summary>
    private bool encodeFileName;

    /// <summary>
    /// Full path of the last file written; it is only set for disk downloads, so the LocalFile
    /// output stays null for memory downloads.
    /// </summary>
    private string localFile;

    private string localFolderPath;

    /// <summary>
    /// From CreateFoldersOnDownload, default false; it is consulted only when encodeFileName is
    /// false.
    /// </summary>
    private bool createFolders;

    /// <summary>
    /// Starts true and is cleared by the first disk download; Content is filled only while it is
    /// true and no stream:FileStream value is present.
    /// </summary>
    private bool returnContent = true;

    /// <summary>
    /// Set in yK from Ba.ik on the local folder path; when true, Download writes into a TTI buffer
    /// instead of a file.
    /// </summary>
    private bool toMemory;

    private string bucket;

		#region Operation implementation

		public void yK(dKl operation) {
			context = operation;
      Txg settings = operation.GS();
      Ba.HI(operation.Gx(), settings, false);

			RF connection = (RF)operation.UF("connection");

			string customUrl = settings.MA("CustomURL");
			string objectName = Ba.nt(settings.MA("object"), "");

			this.localFolderPath = settings.MA("localfolderpath");
			bucket = settings.MA("Bucket");

			this.encodeFileName = Ba.nv(connection.Nx("EncodeFilename"), true);
			this.createFolders = Ba.nv(connection.Nx("CreateFoldersOnDownload"), false);

			toMemory = Ba.ik(localFolderPath);

			// An empty object name selects every entry, and a name containing * is used as a
			// pattern; both cases go through enumeration below.
			bool allObjects = Ba.ik(objectName);

			bool wildcardsearch = objectName.Contains("*");
			int service = Ba.nu(settings.MA("ServiceProvider"), 0);

			// Each date argument that has a value becomes a comparison appended to IncludeFiles,
			// e.g. updatedstartdate X yields ModifiedDate>='X'.
			AddFilter("ModifiedDate>=", "updatedstartdate", settings);
			AddFilter("ModifiedDate<=", "updatedenddate", settings);

			if (!(toMemory)) {
				connection.P(ZE.o, "DownloadObjects");
			}

			long rangeStart = Ba.ni(settings.MA("byterangestart"), 0L);
			long rangeEnd = Ba.ni(settings.MA("byterangeend"), 0L);

			// A Range is set only when the end is positive and above the start, e.g. start 0 and
			// end 99 gives 0-99, while end 0 sets no Range.
			if (rangeEnd > 0 && rangeEnd > rangeStart) {
				settings.BO("Range", rangeStart + "-" + rangeEnd);
			}

			string url;
      if (service == 255)
      {
        url = WYE.E("", customUrl, service);
      }
      else
      {
        string region = WYE.W(this.context, settings);
        settings.BO("Region", region);
        url = "https://" + WYE.E(region, customUrl, service);
      }

			settings.BO("url", url);
			settings.BO("IncludeSubdirectories", "true");
			settings.BO("DirectoryRetrievalDepth", "-1");

			TsN handler = null;

			try {

				// For wildcard searches the path stops at the bucket, so the object name acts only
				// as a pattern during enumeration.
				WxI pathBrowser = new WxI(this.context, settings, "s3://" + this.bucket + "/" + (wildcardsearch ? "" : objectName));
				handler = WxJ.h().h(pathBrowser);

				if (wildcardsearch || allObjects) {
					// foreach object in this directory

					TTW<WxN> enumerator = handler.Kq(new WxN(Wxh.Unknown, pathBrowser.W())).m();
					try {
						while (enumerator.MoveNext()) {
							WxN directoryObject = enumerator.Current;
							// With an empty name every entry passing E() is downloaded; otherwise
							// only those that Ba.ud matches against the pattern.
							if (directoryObject.E() && (allObjects || Ba.ud(objectName, directoryObject.i()))) {
								this.Download(directoryObject, pathBrowser);
							}
						}
					}
					finally {
						// The enumerator is disposed even when a download throws.
						if (enumerator != null) {
							((System.IDisposable)enumerator).Dispose();
						}
					}
					// this object was a full path name of an object, just return the object.
				}
				else {
					this.Download(new WxN(Wxh.Unknown, pathBrowser.W()), pathBrowser);
				}
			}
			finally {
				// The handler is released even when listing or downloading fails.
				if (handler != null) {
					handler.yK();
				}
			}

		}
	  #endregion

		#region ISchemaOperation Members

		public string xJ() {
			string result = "";

			return result;
		}
		#endregion

		#region Utilities

		/// <summary>
		/// Determines whether a file path resolves to a location inside the given folder.
		/// </summary>
		private static bool IsWithinFolder(string folder, string file) {
			// The base gets exactly one trailing separator, so a sibling such as C:\data2 does not
			// count as inside C:\data; GetFullPath resolves .. segments, e.g. folder C:\data and
			// name ..\x give C:\x, which fails, and the prefix test ignores case.
			string basePath = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
			string fullPath = System.IO.Path.GetFullPath(file);
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Appends a filter on an input value to the IncludeFiles setting.
		/// </summary>
		/// <param name="comparison"></param>
		/// <param name="argumentName"></param>
		/// <param name="settings"></param>
		private void AddFilter(string comparison, string argumentName, Txg settings) {
			string value = settings.MA(argumentName);
			bool flag = Ba.ik(value);
			if (flag) {
				return;
			}
			string includeFiles = settings.MA("IncludeFiles");
			// Existing filters are kept and the new one joined after a comma, e.g. A then B gives
			// ModifiedDate>='A',ModifiedDate<='B'.
			settings.BO("IncludeFiles", (Ba.ik(includeFiles) ? "" : (includeFiles + ",")) + comparison + "'" + value + "'");

		}
    /// <summary>
    /// Downloads a single object to a local file or into memory.
    /// </summary>
    /// <param name="entry"></param>
    /// <param name="path"></param>
		private void Download(WxN entry, WxI path) {

			TsN handler = null;

			Tvx output = null;

			TTI memory = null;

			try {

				string name = entry.i();

				dsN contentStream = (dsN)context.UF("stream:FileStream");

				bool flag = this.encodeFileName;
				if (flag) {
					name = Ba.iL(name);
				}
				else {
					// A raw name must resolve inside the local folder before any folder is made or
					// file opened; memory downloads skip this check.
					if (!toMemory && !IsWithinFolder(localFolderPath, localFolderPath + TdR.j() + name)) {
						throw new Ug("Object '" + name + "' resolves to a location outside the local folder path.");
					}
					flag = this.createFolders;
					if (flag) {
						string[] parts = Ba.Jv(localFolderPath + TdR.j() + name, TdR.j());
						string folder = Ba.h(TdR.j(), parts, 0, parts.Length - 1);
						// Any lU thrown by Ba.a is swallowed, so the download goes on when that
						// call fails.
						try {
							Ba.a(folder);
						}
						catch (lU ) {
						}
					}
				}

				if (!(toMemory)) {
					this.localFile = localFolderPath + TdR.j() + name;
					this.returnContent = false;
					output = (Tvx)TvW.m(localFile, true);
				}
				else {
					memory = new TTI();
					output = new Tvd((System.IO.Stream)memory);
				}

				// The output is handed to path.C before the handler is built from that same path.
				path.C(output);

				handler = WxJ.h().h(path);
				handler.KR(entry);

				// cw is called before memory.h() is read for the stream or the Content output.
				output.cw();

				if (contentStream != null && memory != null) {
					contentStream.Ux(memory.h());
				}

				// set outputs
				context.Ol("Bucket", bucket);
				context.Ol("Object", name);
				context.Ol("LocalFile", localFile);
				context.Ol("Content", (returnContent && contentStream == null) ? Ba.ki(memory.h()) : "");
				context.Ol("status", "success");

				// and return a rowist
				context.OT("Object '" + name + "' was retrieved to the file " + localFile, null);

			}
			catch (System.Exception ex) {
				// Any failure is wrapped in Ug; the cleanup below still runs.
				throw new Ug(ex);
			}
			finally {
				// Errors while closing output or the buffer are swallowed, so the handler below is
				// still released.
				try {
					if (output != null) {
						output.yK();
					}

					if (memory != null) {
						memory.Gw();
					}
				}
				catch (System.Exception)
				{
				}

				if (handler != null) {
					handler.yK();
				}
			}


		}

		#endregion
	}
}
