/*
 * Struct of native pointer arrays together with their counts: StoreCount comes just before Stores
 * and UsageCount just before Usages, followed by three int options and three uint values.
 */
using System;
using System.Windows.Forms;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal struct NativeCertStoreInfo
	{
		public uint Size;
		public uint Flags;
		public unsafe CERT_CONTEXT** Certificates;
		public unsafe void* Reserved;
		public uint StoreCount;
		public unsafe void** Stores;
		public uint UsageCount;
		public unsafe uint* Usages;
		public int Option1;
		public int Option2;
		public int Option3;
		public uint Value1;
		public uint Value2;
		public uint Value3;
	}
}
