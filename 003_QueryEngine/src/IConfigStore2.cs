/*
 * Contract for a configuration store: Initialize takes an Rp source, entries are written by name
 * through SetEntry, AddEntry, UpdateEntry or SetPair, and the Lookup methods return a string for a
 * key. It also exposes a long list of numbered text, number, option and flag properties, the raw
 * content both as a byte array and as a Stream, and a Reset operation.
 */
using System.Windows.Forms;
using System.Management;
using System.IO;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IConfigStore2
	{
		void Initialize(Rp source);
		/// <summary>
		/// These three methods share one signature, so swapping one for another compiles without
		/// warning; how each treats an existing or a missing name is decided by the implementation.
		/// </summary>
		void SetEntry(string name, string value);
		void AddEntry(string name, string value);
		void UpdateEntry(string name, string value);
		string GetText01();
		string Lookup01(string key);
		string GetText02();
		string Lookup02(string key);
		string GetText03();
		string Lookup03(string key);
		string GetText04();
		string Lookup04(string key);
		string GetText05();
		string Lookup05(string key);
		string Lookup06(string key);
		void Reset();
		string GetText06();
		int GetNumber01();
		string GetText07();
		string GetText08();
		string GetText09();
		byte[] GetBytes();
		System.IO.Stream GetStream();
		ColumnOptions GetOptions01();
		ColumnOptions GetOptions02();
		string GetText10();
		string GetText11();
		string GetText12();
		/// <summary>
		/// Getter and setter numbers run independently: 31 GetText methods face 19 SetText methods,
		/// 4 GetNumber face 3 SetNumber, and 4 GetOptions face 2 SetOptions, so SetText01 need not
		/// write what GetText01 reads.
		/// </summary>
		void SetText01(string value);
		string GetText13();
		void SetText02(string value);
		ColumnOptions GetOptions03();
		void SetOptions01(ColumnOptions value);
		string GetText14();
		void SetText03(string value);
		string GetText15();
		void SetText04(string value);
		string GetText16();
		void SetText05(string value);
		string GetText17();
		void SetText06(string value);
		int GetNumber02();
		void SetNumber01(int value);
		string GetText18();
		void SetText07(string value);
		string GetText19();
		void SetText08(string value);
		string GetText20();
		void SetText09(string value);
		string GetText21();
		void SetText10(string value);
		void SetText11(string value);
		string GetText22();
		string GetText23();
		void SetText12(string value);
		int GetNumber03();
		void SetNumber02(int value);
		void SetText13(string value);
		string GetText24();
		void SetText14(string value);
		string GetText25();
		string GetText26();
		void SetText15(string value);
		ColumnOptions GetOptions04();
		void SetOptions02(ColumnOptions value);
		void SetPair(string name, string value);
		int GetNumber04();
		void SetNumber03(int value);
		string GetText27();
		void SetText16(string value);
		string GetText28();
		void SetText17(string value);
		string GetText29();
		void SetText18(string value);
		string GetText30();
		bool GetFlag();
		void SetFlag(bool value);
		string GetText31();
		void SetText19(string value);
	}
}
