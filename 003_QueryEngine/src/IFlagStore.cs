/*
 * Contract for a stateful endpoint that pairs many numbered text, number, flag, length and
 * byte-array properties with data movement. The Send overloads take a whole array, a range, or a
 * range with flags; Process and two Write overloads accept bytes; and an IChannel can be set and
 * read back. Sb items can be attached, detached or registered, and Reset, Stop, Clear, Flush and
 * Complete are all on the same contract.
 */
using System.Windows.Forms;
using System.Diagnostics;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IFlagStore
	{
		object GetState();
		void SetState(object state);
		string GetText01();
		void SetText01(string value);
		int GetNumber01();
		void SetNumber01(int value);
		string GetText02();
		void SetText02(string value);
		int GetNumber02();
		void SetNumber02(int value);
		/// <summary>
		/// Accessor numbers do not line up: there are 16 GetFlag methods but only 15 SetFlag
		/// methods, and SetFlag01 is declared after GetFlag02, so match getters to setters by their
		/// implementation, not by their suffix.
		/// </summary>
		bool GetFlag01();
		bool GetFlag02();
		void SetFlag01(bool value);
		bool GetFlag03();
		void SetFlag02(bool value);
		long GetLength();
		void SetLength(long value);
		bool GetFlag04();
		void SetFlag03(bool value);
		bool GetFlag05();
		void SetFlag04(bool value);
		bool GetFlag06();
		void SetFlag05(bool value);
		int GetNumber03();
		void SetNumber03(int value);
		bool GetFlag07();
		void SetFlag06(bool value);
		int GetNumber04();
		void SetNumber04(int value);
		bool GetFlag08();
		void SetFlag07(bool value);
		bool GetFlag09();
		void SetFlag08(bool value);
		int GetNumber05();
		void SetNumber05(int value);
		bool GetFlag10();
		void SetFlag09(bool value);
		bool GetFlag11();
		void SetFlag10(bool value);
		bool GetFlag12();
		void SetFlag11(bool value);
		int GetNumber06();
		void SetNumber06(int value);
		int GetNumber07();
		void SetNumber07(int value);
		int GetNumber08();
		void SetNumber08(int value);
		int GetNumber09();
		void SetNumber09(int value);
		byte[] GetBytes();
		void SetBytes(byte[] value);
		int GetNumber10();
		void SetNumber10(int value);
		bool GetFlag13();
		void SetFlag12(bool value);
		bool GetFlag14();
		void SetFlag13(bool value);
		bool GetFlag15();
		void SetFlag14(bool value);
		bool GetFlag16();
		void SetFlag15(bool value);
		void Reset();
		void Stop(bool immediate);
		void Configure(bool first, bool second);
		void Send(byte[] data);
		void Send(byte[] data, int offset, int count);
		void Send(byte[] data, int offset, int count, int flags);
		/// <summary>
		/// GetNumber11 has no matching SetNumber11, unlike numbers 01 to 10.
		/// </summary>
		int GetNumber11();
		void Process(byte[] data);
		void Flush();
		void SetChannel(IChannel channel);
		IChannel GetChannel();
		void Clear();
		void Attach(Sb item);
		void Detach(Sb item);
		void Write(byte[] data, bool final);
		void Register(Sb item);
		void Complete();
		void Write(int code, byte[] data);
	}
}
