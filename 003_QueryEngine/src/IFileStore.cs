/*
 * Contract for a file-like store addressed by path strings. It can check whether a path exists,
 * resolve full paths, combine path parts, read, save, copy, import, delete and list entries, and
 * open vO handles either from bytes or from a path. Store and Update share the same ten-parameter
 * signature. A native IntPtr handle can be read and set, and Initialize takes NF settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IFileStore
	{
		void Store(string name, int mode, long size, int flags, lp options, vO target, lM listener, string path, int code, string extra);
		void Initialize(NF settings);
		void Delete(string path);
		vO Open(string name, byte[] data);
		vO Open(string name, string path);
		byte[] ReadAll(string path);
		lp[] List(string path);
		IntPtr GetHandle();
		int GetCount();
		string Combine(string first, string second);
		bool Exists(string path);
		string GetFullPath(string path);
		tD OpenReader(string name, string path);
		string Save(string name, byte[] data);
		tY OpenWriter(string name, byte[] data);
		void Copy(string source, string target, string name, int flags);
		void Import(byte[] data, string name, string path, int flags);
		void Update(string name, int mode, long size, int flags, lp options, vO target, lM listener, string path, int code, string extra);
		void WriteAt(int index, byte[] data, string path);
		void Close();
		void SetHandle(IntPtr handle);
		string Format(byte[] data, long offset, long length, int flags, string name);
	}
}
