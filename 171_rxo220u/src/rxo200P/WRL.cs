/*
 * Sets up the module's shared registry and configuration, string parsing helpers, and a
 * block-cipher framework built on .NET's SymmetricAlgorithm and ICryptoTransform. WRL's static
 * constructor fills the shared config map H and the name-to-type table u, and WRL.n builds a
 * nested chain of LM wrappers. WRj turns configuration strings into numbers and booleans. WRB
 * exposes the algorithm's size, key and IV properties as virtual methods, and WRM fixes concrete
 * sizes and hands its key material to encryptor and decryptor transforms. WRT is the shared
 * transform base: it validates buffers and then dispatches each call by cipher mode.
 */
using System;
using mirorel.csp.inet;
using mirorel.mime;
using CB;
using KF;
using aM;
using LA;
using or;
using uv;
using sF;
using Sp;
using oH;
using Op;
using mirorel;
using mirorel.csp;
using gr;
using WN;
using nnsrsb;
using lC;
using LC;
using rsbg;
using RsbgHandler;
using rsbg.modules;
using nnsrsbg;
using RsbgGenerator;
using rsbg.modules.csp;

namespace rxo200P{
	internal class WRL
	{		
		/// <summary>
		/// Maps upper-case operation names to the types that implement them; it is filled once, in
		/// the static constructor.
		/// </summary>
		public static iii<string,Type> u=new iii<string,Type>();
		public static iii<string,Type> j = null;
		

		/// <summary>
		/// Builds the chain inside out: each new object receives the previous one, so kes is
		/// innermost and the returned XN is outermost. For kind G an iWP layer sits between keH and
		/// Ui; for any other kind the chain is kes, keH, Ui, XN.
		/// </summary>
		public static LM n(yP context,kPy kind)	{
			kes first=new kes(context,null);
			LM chain=new keH(context,first);
			
			if(kind == kPy.G)			{
				iWP extra=new iWP(context,chain);
				chain=extra;
			}
			
			Ui wrapper=new Ui(context,chain);
			XN result=new XN(context,wrapper);
			return result;
		}
	   /// <summary>
	   /// Shared configuration map, created in the static constructor before other static members
	   /// are used; ExecuteOperation reads its ba flag to choose internal column names over display
	   /// names.
	   /// </summary>
	   public static kPB H;
		 //initialize global custom config map
		static WRL(){
			H=new kPB();
			H.F(kPM.ba,true);
			H.F(kPM.ap,false);
			H.F(kPM.ac,false);
			H.F(kPM.b,kLF.bnr);
			H.F(kPM.B,new String[]{"ExcelFile"});
			H.F(kPM.A,true);
			H.F(kPM.bj,"*");
			H.F(kPM.y,true);
			// Each entry binds an operation name to the class that runs it; ExecuteOperation,
			// ListTables and the others in the sibling file are reached through these names.
			u.d("MELMETRO.EXCELOPS.OPEN",typeof(WgB));
			u.d("MELMETRO.EXCELOPS.CLOSE",typeof(WqV));
			u.d("MELMETRO.EXCELOPS.GET",typeof(WqZ));
			u.d("MELMETRO.EXCELOPS.CREATE",typeof(Wqj));
			u.d("MELMETRO.EXCELADOOPS.CREATE",typeof(WAZ));
			u.d("MELMETRO.EXCELADOOPS.DROP",typeof(WRF));
			u.d("MELMETRO.EXCELADOOPS.EXECUTEOPERATION",typeof(ExecuteOperation));
			u.d("MELMETRO.EXCELADOOPS.TESTCONNECTION",typeof(TestConnection));
			u.d("MELMETRO.EXCELADOOPS.CLOSECONNECTION",typeof(WAX));
			u.d("MELMETRO.EXCELADOOPS.LISTTABLES",typeof(ListTables));
			u.d("MELMETRO.EXCELADOOPS.LISTCOLUMNS",typeof(ListColumns));
			u.d("MELMETRO.EXCELADOOPS.SELECT",typeof(Select));
			u.d("MELMETRO.UTILADOOPS.CLOUDOAUTH",typeof(WPU));

			// Registers one WRk instance with kyN, once, when the class is first touched.
			kyN.F(new WRk());

			// Registers the name RTF with Uj; Select.AddColumnMappings accepts RTF as the only
			// function call in a query.
			Uj.h(new MW("RTF", 16, 1, 1));
		}

	}

	class WRj {
		/// <summary>
		/// Parses a trimmed integer. Null gives 0 rather than an error, while any text that
		/// int.Parse rejects, including an empty or blank string, raises HB with the original value
		/// in the message.
		/// </summary>
		public static int k(string value)		{
			if(value==null) {
				return 0;
			}
			try {
				return int.Parse(value.Trim());
			}
			catch(Exception)
			{
				throw new HB("mirorel:StrFormat","Error parsing integer value [" + value + "]");
			}
		}
		/// <summary>
		/// Same contract as k but for 64-bit values, so "3000000000" succeeds here where k would
		/// throw.
		/// </summary>
		public static long A(string value)
		{
			if(value==null) {
				return 0;
			}
			try {
				return long.Parse(value.Trim());
			}
			catch(Exception)
			{
				throw new HB("mirorel:StrFormat","Error parsing long value [" + value + "]");
			}
		}
		/// <summary>
		/// Accepts 1, yes and true as true and 0, no and false as false, ignoring surrounding
		/// spaces and letter case; null is false, and anything else, such as "2" or "on", throws
		/// HB.
		/// </summary>
		public static bool r(string value)
		{
			if(value==null) {
				return false;
			}
			value=value.Trim();
			if(value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
				return true;
			}
			if(value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) {
				return false;
			}
			throw new HB("mirorel:StrFormat","Error parsing boolean value [" + value + "]");
		}
	}

	/// <summary>
	/// Exposes SymmetricAlgorithm's size, IV and key properties through virtual methods, so
	/// subclasses can call or override them.
	/// </summary>
	internal  abstract class WRB : System.Security.Cryptography.SymmetricAlgorithm
	{
		public  virtual int Y()
		{
			return KeySize;
		}
		public  virtual void d(int keySize)
		{
			KeySize = keySize;
		}
		public  virtual int e()
		{
			return BlockSize;
		}
		public  virtual void c(int blockSize)
		{
			BlockSize = blockSize;
		}
		public  virtual int c()
		{
			return FeedbackSize;
		}
		public  virtual void B(int feedbackSize)
		{
			FeedbackSize = feedbackSize;
		}
		public  virtual byte[] uH()
		{
			return IV;
		}
		/// <summary>
		/// Clones the array before storing it, so later changes to the caller's array do not reach
		/// the algorithm; a null argument fails at Clone with NullReferenceException.
		/// </summary>
		public  virtual void vO(byte[] iv)
		{
			IV = (byte[]) iv.Clone();
		}
		public  virtual byte[] l()
		{
			return Key;
		}
		public  virtual void vv(byte[] key)
		{
			Key = (byte[]) key.Clone();
		}
		/// <summary>
		/// CBC, ECB, OFB, CFB, CTS and mode 6 skip the base setter and go only into ModeValue; any
		/// other value is first passed to base.Mode. ModeValue is written in every case, and it is
		/// the value WRM hands to its transforms.
		/// </summary>
		public override System.Security.Cryptography.CipherMode Mode  {
			get{
				return base.Mode;
			}
			set {
				if(!(value == System.Security.Cryptography.CipherMode.CTS || value == (System.Security.Cryptography.CipherMode)6 || value >= System.Security.Cryptography.CipherMode.CBC && value <= System.Security.Cryptography.CipherMode.CFB)) {
					base.Mode = value;
				}
				ModeValue = value;
			}
		}
	}

	internal class WRM : WRB
	{
		public WRM()
		{
			// Keys of 128, 192 or 256 bits (128 to 256 in steps of 64) and a single 128-bit block
			// size; the defaults are a 256-bit key, CBC and no padding.
			LegalKeySizesValue = new System.Security.Cryptography.KeySizes[]{new System.Security.Cryptography.KeySizes(128, 256, 64)};
			LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[]{new System.Security.Cryptography.KeySizes(128, 128, 0)};
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = System.Security.Cryptography.CipherMode.CBC;
			PaddingValue = System.Security.Cryptography.PaddingMode.None;
		}
		public override void GenerateKey()
		{
			// Key length in bytes comes from the bit size: 256 / 8 asks WUj.wX for 32 bytes, which
			// vv stores as a copy.
			vv(WUj.wX(KeySizeValue / 8));
		}
		public override void GenerateIV()
		{
			vO(WUj.wX(BlockSizeValue / 8));
		}
		public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			// Both factories read ModeValue and PaddingValue at call time, so mode and padding
			// must be set before a transform is created; later changes do not reach an existing
			// transform.
			System.Security.Cryptography.ICryptoTransform transform = new WRX(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
			return transform;
		}
		public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			System.Security.Cryptography.ICryptoTransform transform = new WRq(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
			return transform;
		}
	}

	/// <summary>
	/// Base for the block transforms: TransformBlock checks bounds, trims the count to whole blocks
	/// where the mode needs it, and then hands off to one abstract worker per mode, which
	/// subclasses implement.
	/// </summary>
	internal  abstract class WRT : System.Security.Cryptography.ICryptoTransform
	{
		/// <summary>
		/// Backing values for CanReuseTransform and CanTransformMultipleBlocks; both stay false
		/// unless a subclass sets them.
		/// </summary>
		protected bool dkq = false;
		protected bool dkr = false;
		/// <summary>
		/// Input block size in bytes; every rounding step and every CTS buffering step works in
		/// multiples of it.
		/// </summary>
		protected int dks = 0;
		protected int A = 0;
		
		
		
		
		/// <summary>
		/// Feedback size; a value of 8 switches OFB and CFB to the HR and HG workers.
		/// </summary>
		protected int x = 0;
		
		
		
		protected byte[ ] dkt = null;
		
		
		
		/// <summary>
		/// Private copy of the constructor's key, or null when no key was given.
		/// </summary>
		protected byte[ ] dku = null;
		
		
		protected System.Security.Cryptography.CipherMode dkv = System.Security.Cryptography.CipherMode.ECB;
		
		
		protected System.Security.Cryptography.PaddingMode dkw = System.Security.Cryptography.PaddingMode.None;
		
		
		/// <summary>
		/// When set, TransformBlock skips all mode handling and sends the whole input to HE.
		/// </summary>
		protected bool dkx = false;
		
		
		/// <summary>
		/// Holds up to two blocks of CTS input not yet processed; dkz counts the valid bytes at its
		/// start.
		/// </summary>
		protected byte[ ] dky = null;
		
		
		protected int dkz = 0;
		
		
		protected int dla = 0;
		
		private bool disposed = false;
		
		protected WRT(byte[ ] key, int inputBlockSize, int outputBlockSize, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int feedbackSize)
		{
			dks = inputBlockSize;
			this.A = outputBlockSize;
			x = feedbackSize;
			dkv = mode;
			dkw = padding;
			
			// Cloning keeps the transform's key independent of the caller's array.
			dku = (key != null?(byte[]) key.Clone():null);
			dkt = new byte[dks];
			dky = new byte[dks * 2];
			dkz = 0;
			dla = 0;
		}
		public virtual bool h()
		                                {
			return dkq;
		}
		public virtual bool U()
		                                  {
			return dkr;
		}
		public virtual int F()
		                              {
			return dks;
		}
		public virtual int Q()
		                               {
			return this.A;
		}
		
		public virtual bool CanReuseTransform {
			get {
				return h();
			}
		}
		
		
		public virtual bool CanTransformMultipleBlocks {
			get {
				return U();
			}
		}
		
		
		public virtual int InputBlockSize {
			get {
				return F();
			}
		}
		
		
		public virtual int OutputBlockSize {
			get {
				return Q();
			}
		}
		
		/// <summary>
		/// Only marks the object as disposed; a second call does nothing.
		/// </summary>
		protected virtual void r(bool disposing)
		{
			if(disposed) return;
			disposed = true;
		}
		//destructor
		~WRT()
		{
			r(false);
		}
		public void Dispose()
		{
			r(true);
		}
		
		
		public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
		
		
		protected abstract void Hy(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		protected abstract void Ha(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		protected abstract void HD(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		
		protected abstract void HR(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		
		protected abstract void HP(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		
		protected abstract void HG(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		
		protected abstract void HE(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		
		
		
		
		protected abstract byte[] aO(byte[] input, int offset, int count);
		
		protected abstract void Hq(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		
		
		
		/// <summary>
		/// Returns the number of bytes handled. This can be less than inputCount when partial
		/// blocks are dropped or when CTS holds bytes back.
		/// </summary>
		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{

			int processed;
			// Both checks use inputCount, so the output buffer must have room for as many bytes as
			// are read.
			if(inputOffset + inputCount > inputBuffer.Length) {
				throw new Exception("Input offset and length combination goes beyond bounds of array.");
			}
			
			if(outputOffset + inputCount > outputBuffer.Length) {
				throw new Exception("Output offset and length combination goes beyond bounds of array.");
			}
			
			if(dkx) {
				HE(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				processed=inputCount;
			} else {
				// && binds tighter than ||, so CFB and OFB always keep partial blocks, mode 6
				// keeps them only without padding, and every other mode drops the tail: with
				// 16-byte blocks, 37 bytes become 32.
				if(!(dkv == System.Security.Cryptography.CipherMode.CFB || dkv == System.Security.Cryptography.CipherMode.OFB || dkv == (System.Security.Cryptography.CipherMode)6 && dkw == System.Security.Cryptography.PaddingMode.None)) {
					//round down if partial blocks
					inputCount = inputCount / dks * dks;
				}
				
				processed=t(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			return processed;
		}
		
		/// <summary>
		/// Dispatches on the mode; every branch except CTS reports the full inputCount as
		/// processed.
		/// </summary>
		public int t(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{

			int processed;
			if(dkv == System.Security.Cryptography.CipherMode.ECB) {
				Hy(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			} else if(dkv == System.Security.Cryptography.CipherMode.CBC) {
				Ha(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			} else if(dkv == System.Security.Cryptography.CipherMode.OFB) {
				// A feedback size of 8 selects the separate worker; any other size uses the
				// general one.
				if(x == 8) {
					HR(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				} else {
					HD(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
			} else if(dkv == System.Security.Cryptography.CipherMode.CFB) {
				if(x == 8) {
					HG(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				} else {
					HP(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
			} else if(dkv == System.Security.Cryptography.CipherMode.CTS) {
				processed = F(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				return processed;
			} else if(dkv == (System.Security.Cryptography.CipherMode)6) {
				Hq(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			processed=inputCount;
			return processed;
		}
		
		//CTS
		protected int F(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{

			// Runs CBC (Ha) over whole blocks only while more than two blocks would remain, so the
			// tail kept back is between one and two blocks. With 16-byte blocks, dkz 0 and 50
			// bytes in: 50 leads to 34 and then 18, so 32 bytes are processed and 18 stay in dky.
			int processedLength = 0;
			while(dkz + inputCount - processedLength > 2 * dks) {
				processedLength += dks;
			}
			
			// With nothing to release the input is only appended; the loop has already ensured dkz
			// + inputCount is at most 2 * dks, which fits dky.
			if(processedLength > 0) {
				// Buffered bytes go first so that blocks are processed in arrival order.
				byte[ ] combined = new byte[dkz + inputCount];
				System.Array.Copy((System.Array) dky, 0, (System.Array) combined, 0, dkz);
				System.Array.Copy((System.Array) inputBuffer, inputOffset, (System.Array) combined, dkz, inputCount);
				Ha(combined, 0, processedLength, outputBuffer, outputOffset);
				
				//move the extra bytes to the front, where TransformFinal can deal with them
				dkz = combined.Length - processedLength;
				System.Array.Copy((System.Array) combined, processedLength, (System.Array) dky, 0, dkz);
			} else {
				System.Array.Copy((System.Array) inputBuffer, inputOffset, (System.Array) dky, dkz, inputCount);
				dkz+=inputCount;
			}
			int result=processedLength;
			return result;
		}
		
		/// <summary>
		/// Adds one to the counter read as a big-endian number, carrying leftwards: [0x00, 0xFF]
		/// becomes [0x01, 0x00], and all 0xFF bytes wrap to all zeros.
		/// </summary>
		protected void l(byte[ ] counter)
		{
			for(int i = counter.Length - 1; i >= 0; i--) {
				counter[i] = (byte) ((counter[i] + 1) & 255);
				if(counter[i] != 0) {
					break;
				}
			}
		}
	}
}
