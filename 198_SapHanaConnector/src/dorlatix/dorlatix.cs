namespace dorlatix
{
	/// <summary>
	/// Represents the authentication request part that offers several authentication methods.
	/// </summary>
	internal sealed class meY : mej
	{
		private string user;
		private string credential;
		private xPS<string, mkZ> auths;

		/// <summary>
		/// Initializes a new instance of the <see cref="meY"/> class.
		/// </summary>
		/// <param name="output">The packet output stream</param>
		/// <param name="user">The user name</param>
		/// <param name="credential">The credential</param>
		/// <param name="auths">A list of the authentication</param>
		public meY(mYP output, string user, string credential, xPS<string, mkZ> auths)
			: base(0x21, output)
		{
			this.user = user;
			this.credential = credential;
			this.auths = auths;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="meY"/> class.
		/// </summary>
		/// <param name="input">The packet input stream</param>
		/// <param name="auths">A list of the authentication</param>
		public meY(mYY input, xPS<string, mkZ> auths)
			: base(0x21, input)
		{
			this.auths = auths;
		}

		public override void KZ()
		{
			this.d = 1;
			// The field count is two per offered method plus one for the user name. For example,
			// two methods give 5 fields. The 2 added to the length accounts for the count written
			// here.
			mkd.R(this.j, (this.auths.e() * 2) + 1);
			this.x += 2;
			int num = mkn.p(this.user);
			this.D(num);
			num = mkn.X(this.j, this.user);
			this.x += num;
			// Each method writes its name and then its initial value. The reply is matched back to
			// the methods by name, so the order of methods here does not matter for reading.
			System.Collections.IEnumerator enumerator = this.auths.Values.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					mkZ auth = (mkZ)enumerator.Current;
					this.WriteAuth(auth);
				}
			}
			finally
			{
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		public override void xw()
		{
			// The reply holds a field count, followed by pairs of fields: a method name and that
			// method's data. The loop steps by 2 per pair, and a count of 0 reads nothing.
			int num = mkj.e(this.dfw);
			int num2 = 0;
			while (num2 < num)
			{
				int length = this.dfw.ar();
				byte[] data = this.dfw.LL(length);
				string name = mkn.D(data, 0, length);
				// This reads only the length of the method's data. The data itself is consumed by
				// the matching method's LZ. If the name is unknown or the length is 0, nothing
				// consumes those bytes.
				length = this.dfw.ar();
				if (length > 0 && this.auths.ContainsKey(name))
				{
					mkZ auth = this.auths.W(name);
					auth.LZ(this.dfw);
				}
				num2 += 2;
			}
			this.e();
		}

		/// <summary>
		/// Writes an authentication method name and its initial value.
		/// </summary>
		/// <param name="auth">The authentication</param>
		private void WriteAuth(mkZ auth)
		{
			int num = mkn.p(auth.xC());
			this.D(num);
			num = mkn.X(this.j, auth.xC());
			this.x += num;
			byte[] bytes = Yq.Fb(this.credential, "utf-8");
			byte[] array = auth.Ly(bytes);
			this.D(array.Length);
			this.j.Lt(array);
			this.x += array.Length;
		}
	}

	/// <summary>
	/// Represents the authentication part that sends the proof for one authentication method.
	/// </summary>
	internal sealed class meG : mej
	{
		private string user;
		private string credential;
		private readonly mkZ auth;
		private string methodName;
		private byte[] serverProof;

		/// <summary>
		/// Initializes a new instance of the <see cref="meG"/> class.
		/// </summary>
		/// <param name="output">The packet output stream</param>
		/// <param name="user">The user name</param>
		/// <param name="credential">The credential</param>
		/// <param name="auth">The authentication</param>
		public meG(mYP output, string user, string credential, mkZ auth)
			: base(0x21, output)
		{
			this.user = user;
			this.credential = credential;
			this.auth = auth;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="meG"/> class.
		/// </summary>
		/// <param name="input">The packet input stream</param>
		/// <param name="auth">The authentication</param>
		public meG(mYY input, mkZ auth)
			: base(0x21, input)
		{
			this.auth = auth;
		}

		public override void KZ()
		{
			this.d = 1;
			// Three fields follow: the user name, the method name and the proof.
			mkd.R(this.j, 3);
			this.x += 2;
			int num = mkn.p(this.user);
			this.D(num);
			num = mkn.X(this.j, this.user);
			this.x += num;
			num = mkn.p(this.auth.xC());
			this.D(num);
			num = mkn.X(this.j, this.auth.xC());
			this.x += num;
			byte[] array = this.auth.aw(this.credential);
			this.D(array.Length);
			this.j.Lt(array);
			this.x += array.Length;
		}

		public override void xw()
		{
			int num = mkj.e(this.dfw);
			int num2 = 0;
			while (num2 < num)
			{
				int length = this.dfw.ar();
				byte[] data = this.dfw.LL(length);
				// The first field is the method name and the second is the server proof. Any
				// further fields are read and dropped.
				if (num2 == 0)
				{
					this.methodName = mkn.D(data, 0, length);
				}
				if (num2 == 1)
				{
					this.serverProof = data;
				}
				num2++;
			}
			this.e();
		}
	}

	internal sealed class meP : mej
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="meP"/> class.
		/// </summary>
		/// <param name="input">The packet input stream</param>
		public meP(mYY input)
			: base(42, input)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="meP"/> class.
		/// </summary>
		/// <param name="output">The packet output stream</param>
		public meP(mYP output)
			: base(42, output)
		{
		}

		public override void KZ()
		{
			mej.OH oH = this.dfz.JO(0);
			this.d = oH.v.OL();
			for (int num = 0; num < this.d; num++)
			{
				mej.Ov ov = oH.v.JO(num);
				this.f(ov);
			}
		}

		public override void xw()
		{
			mej.OH oH = new mej.OH();
			this.dfz.Add(oH);
			for (int num = 0; num < this.d; num++)
			{
				mej.Ov ov = this.c();
				oH.v.Add(ov);
			}
			this.e();
		}
	}

	internal sealed class meB : mej
	{
		private byte[] nonce;
		private long challenge;
		private int iterationCount;

		/// <summary>
		/// Initializes a new instance of the <see cref="meB"/> class.
		/// </summary>
		/// <param name="output">The packet output stream</param>
		/// <param name="serverNonce">The server nonce</param>
		/// <param name="serverChallenge">The server challenge</param>
		/// <param name="iterationCount">The iteration count</param>
		public meB(mYP output, byte[] serverNonce, long serverChallenge, int iterationCount)
			: base(17, output)
		{
			this.nonce = serverNonce;
			this.challenge = serverChallenge;
			this.iterationCount = iterationCount;
		}

		public override void KZ()
		{
			this.d = 1;
			this.j.Lt(this.nonce);
			this.j.Ls(this.challenge);
			this.j.LC(this.iterationCount);
			this.j.LC(0);
			// The 16 covers the 8-byte challenge and the two 4-byte integers written after the
			// nonce.
			this.x += this.nonce.Length + 16;
		}

		public override void xw()
		{
			this.nonce = this.dfw.LL(8);
		}
	}

	internal sealed class meH : mej
	{
		private int connectionId;

		/// <summary>
		/// Initializes a new instance of the <see cref="meH"/> class.
		/// </summary>
		/// <param name="output">The packet output stream</param>
		/// <param name="connId">The connection ID</param>
		public meH(mYP output, int connId)
			: base(0x2d, output)
		{
			this.connectionId = connId;
		}

		public override void KZ()
		{
			this.d = 1;
			this.j.LC(this.connectionId);
			this.x += 4;
		}

		public override void xw()
		{
		}
	}

	internal sealed class meO : mej
	{
		private readonly meT[] descriptors;
		private mlk resultSet;

		/// <summary>
		/// Initializes a new instance of the <see cref="meO"/> class.
		/// </summary>
		/// <param name="input">The packet input stream</param>
		/// <param name="descriptors">The result set descriptors</param>
		public meO(mYY input, meT[] descriptors)
			: base(5, input)
		{
			this.descriptors = descriptors;
		}

		public void A(mlk target)
		{
			resultSet = target;
			med meD = new med(descriptors);
			meD.V((mlZ)(object)this.dfw);

			resultSet.Lv(meD);
		}

		public override void KZ()
		{
		}

		public override void xw()
		{
		}

		public bool R()
		{
			bool eof = resultSet.Km();
			return eof;
		}

		public meT[] H()
		{
			meT[] result = descriptors;
			return result;
		}
	}

	/// <summary>
	/// Represents a description of a result set column.
	/// </summary>
	internal sealed class meT
	{
		public string M;

		public string x;

		public int Q;

		public int V;

		public int Y;

		public string q;

		public string f;

		public int e;

		public bool w = true;
	}

	/// <summary>
	/// Represents a parameter description.
	/// </summary>
	internal sealed class meZ
	{
		public int b;

		public int m;

		public int r;

		public string dgb;

		public int T;

		public int C;
	}

	internal sealed class mkS : mej
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="mkS"/> class.
		/// </summary>
		/// <param name="input">The packet input stream</param>
		public mkS(mYY input)
			: base(0x40, input)
		{
		}

		public override void KZ()
		{
		}

		public override void xw()
		{
			mej.OH oH = new mej.OH();
			this.dfz.Add(oH);
			for (int num = 0; num < this.d; num++)
			{
				mej.Ov ov = this.c();
				oH.v.Add(ov);
			}
			this.e();
		}
	}

	internal sealed class mkF : mej
	{
		private int[] columnSizes = new int[0];

		/// <summary>
		/// Initializes a new instance of the <see cref="mkF"/> class.
		/// </summary>
		/// <param name="input">The packet input stream</param>
		public mkF(mYY input)
			: base(12, input)
		{
		}

		public override void KZ()
		{
		}

		public override void xw()
		{
			this.columnSizes = new int[this.d];
			for (int num = 0; num < this.d; num++)
			{
				this.columnSizes[num] = mkj.Y(this.dfw);
			}
			this.e();
		}

		public int[] p()
		{
			int[] columnSizing;
			// When no sizes were read, this returns a single -1, so callers that index [0] always
			// get a value.
			if (this.columnSizes == null || this.columnSizes.Length == 0)
			{
				int[] numArray = new int[1];
				numArray[0] = -1;
				columnSizing = numArray;
			}
			else
			{
				columnSizing = this.columnSizes;
			}
			return columnSizing;
		}
	}

	internal sealed class mkY
	{
		public static object D(int optType, mYn input)
		{
			object result = null;
			int n;
			byte[] data;
			object result2;
			switch (optType)
			{
				// A bool is read as a single byte, and any positive value counts as true.
				case 28:
					n = input.ar();
					if (n > 0)
					{
						result = true;
					}
					else
					{
						result = false;
					}
					break;
				case 4:
					result = input.KP();
					break;
				case 3:
					result = input.Kw();
					break;
				case 7:
					result = input.KU();
					break;
				case 29:
					n = input.ay();
					data = input.LL(n);
					result = mkn.D(data, 0, n);
					break;
				case 33:
					result = input.LL(input.ay());
					break;
				default:
					throw new System.Exception("It doesn't support to read option value type " + optType);
			}
			result2 = result;
			return result2;
		}

		public static int S(mYj outp, int optType, object optValue)
		{
			int num = 0;
			if (null == optValue)
			{
				return num;
			}
			switch (optType)
			{
				case 3:
					outp.LC((int)optValue);
					num = 4;
					break;
				case 4:
					outp.Ls((long)optValue);
					num = 8;
					break;
				case 7:
					outp.LJ((double)optValue);
					num = 8;
					break;
				case 28:
					bool b = (bool)optValue;
					if (b)
					{
						outp.Ln(1);
					}
					else
					{
						outp.Ln(0);
					}
					num = 1;
					break;
				case 29:
					num = mkn.o(outp, (string)optValue);
					break;
				case 33:
					byte[] array = (byte[])optValue;
					outp.LU(array.Length);
					num += 2;
					outp.Lt(array);
					num += array.Length;
					break;
				default:
					throw new System.Exception("It doesn't support to write option value type " + optType);
			}
			return num;
		}
	}

	/// <summary>
	/// Represents a reader for a reply message.
	/// </summary>
	internal sealed class mkG
	{
		private readonly mYY input;
		private readonly meF messageHeader;
		private mkP currentSegment;
		private mej lastPart;
		private mkZ auth;
		private xPS<string, mkZ> auths;
		private mlP handler;
		private meT[] descriptors;
		private FlS<FuY> warnings;

		public void k(mkZ auth)
		{
			this.auth = auth;
		}

		public void A(xPS<string, mkZ> auths)
		{
			this.auths = auths;
		}

		public void M(mlP handler)
		{
			this.handler = handler;
		}

		public void T(meT[] descriptors)
		{
			this.descriptors = descriptors;
		}

		/// <summary>
		/// The segments read so far.
		/// </summary>
		public readonly FlS<mkP> W = new FlS<mkP>();

		private byte[] header = new byte[32];

		/// <summary>
		/// Initializes a new instance of the <see cref="mkG"/> class.
		/// </summary>
		/// <param name="input">The packet input stream</param>
		public mkG(mYY input)
		{
			this.input = input;
			this.input.QO(this.header, 0, 32);
			this.messageHeader = meF.c(this.header, 0, this.header.Length);
		}

		/// <summary>
		/// Reads a part from a packet.
		/// </summary>
		/// <returns><c>true</c> if a part is read, or <c>false</c> if there is no more data in the packet</returns>
		public bool p()
		{
			bool result;
			if (!this.input.av())
			{
				result = false;
			}
			else
			{
				// A new segment header is read only when there is no segment yet, or when the
				// current one is full and the header announces more segments. Once the last
				// segment is full, the method returns false.
				if (this.currentSegment == null || (this.currentSegment.v.OL() == this.currentSegment.B && this.W.OL() < this.messageHeader.O))
				{
					this.currentSegment = mkP.Y(this.input);
					this.W.Add(this.currentSegment);
				}
				if (this.currentSegment.v.OL() == this.currentSegment.B)
				{
					result = false;
				}
				else
				{
					int num = this.input.ar();
					mej part = null;
					switch (num)
					{
						case 5:
							part = new meO(this.input, this.descriptors);
							part.xw();
							break;
						case 6:
						{
							mee errorPart = new mee(this.input);
							errorPart.xw();
							// A part with level 0 is stored as a warning and the read continues.
							// Any other level stops the read with an exception carrying the
							// message.
							if (errorPart.p() == 0)
							{
								if (this.warnings == null)
								{
									this.warnings = new FlS<FuY>();
								}
								this.warnings.Add(new FuY(errorPart.l()));
							}
							else
							{
								throw new System.Exception(errorPart.l());
							}
							part = errorPart;
							break;
						}
						case 10:
							part = new mew(this.input);
							part.xw();
							break;
						case 12:
							part = new mkF(this.input);
							part.xw();
							break;
						case 13:
							part = new mev(this.input);
							part.xw();
							break;
						case 15:
							part = new mel(this.input);
							part.xw();
							break;
						case 18:
							part = new mec(this.input);
							part.xw();
							break;
						// Which reader is built depends on the state: with no single method chosen
						// yet, the reply to the first request is expected. Otherwise this is the
						// reply to the proof request for the selected method.
						case 33:
							if (this.auth == null)
							{
								part = new meY(this.input, this.auths);
							}
							else
							{
								part = new meG(this.input, this.auth);
							}
							part.xw();
							break;
						case 39:
							part = new mei(this.input);
							part.xw();
							break;
						case 42:
							part = new meP(this.input);
							part.xw();
							break;
						case 47:
							part = new meq(this.input);
							part.xw();
							break;
						case 48:
							part = new mer(this.input);
							part.xw();
							// The column descriptors from this part are kept, so a later result
							// set part in the same reply can be decoded with them.
							this.descriptors = ((mer)part).l();
							break;
						case 64:
							part = new mkS(this.input);
							part.xw();
							break;
						case 67:
							part = new men(this.input);
							part.xw();
							break;
						default:
							throw new System.Exception("no support part kind " + num);
					}
					this.currentSegment.v.Add(part);
					this.lastPart = part;
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Skips the rest of the reply.
		/// </summary>
		public void k()
		{
			// Drains the remaining input so the stream is positioned past this reply before the
			// next request is sent.
			while (this.input.av())
			{
				this.input.ar();
			}
			object stream = this.input;
			if (stream is mlT)
			{
				((mlT)stream).Ky();
			}
		}

		public mej S()
		{
			mej part = this.lastPart;
			return part;
		}

		public meF g()
		{
			meF result = this.messageHeader;
			return result;
		}

		public void H()
		{
			while (this.p())
			{
			}
		}

		public FlS<FuY> b()
		{
			FlS<FuY> result = this.warnings;
			return result;
		}
	}

	/// <summary>
	/// Represents a SAP HANA segment.
	/// </summary>
	internal sealed class mkP
	{
		public int O;
		public int R;
		public int B;
		public int J;
		public int y;
		public int x;
		public readonly FlS<mej> v = new FlS<mej>();

		/// <summary>
		/// Initializes a new instance of the <see cref="mkP"/> class.
		/// </summary>
		private mkP()
		{
		}

		/// <summary>
		/// Reads a segment header from a packet.
		/// </summary>
		/// <param name="input">The input stream</param>
		/// <returns>The segment</returns>
		public static mkP Y(mYn input)
		{
			mkP segment = new mkP();
			segment.O = mkj.Y(input);
			segment.R = mkj.Y(input);
			segment.B = mkj.e(input);
			segment.J = mkj.e(input);
			segment.y = mkj.f(input);
			mkj.f(input);
			segment.x = mkj.e(input);
			mkj.b(input);
			mkP returnSegment = segment;
			return returnSegment;
		}

		/// <summary>
		/// Finds a part of the given kind.
		/// </summary>
		/// <param name="kind">The part kind</param>
		/// <returns>The part, or <c>null</c> if there is none</returns>
		public mej M(int kind)
		{
			xOl<mej> enumerator = this.v.o();
			try
			{
				while (enumerator.MoveNext())
				{
					mej part = enumerator.Current;
					if (part.I() == kind)
					{
						return part;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Represents a SAP HANA statement.
	/// </summary>
	internal abstract class mkB
	{
		protected internal readonly mkv w;

		/// <summary>
		/// Executes the statement.
		/// </summary>
		/// <returns>The result</returns>
		internal abstract Pq xn();

		protected internal mkB(mkv cmd)
		{
			this.w = cmd;
		}
	}

	/// <summary>
	/// Represents a SAP HANA prepared statement.
	/// </summary>
	internal sealed class mkH : mkB
	{
		private readonly string sql;
		private readonly wi commandBehavior;
		private meZ[] parameterInfos;
		private object[] parameterData;
		private mer resultMetadata = null;
		private meq parameterMetadata = null;
		private mew statementId = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="mkH"/> class.
		/// </summary>
		/// <param name="parent">The parent</param>
		/// <param name="sql">The SQL statement</param>
		/// <param name="commandBehavior">The command behavior</param>
		public mkH(mkv parent, string sql, wi commandBehavior)
			: base(parent)
		{
			this.sql = sql;
			this.commandBehavior = commandBehavior;
		}

		/// <summary>
		/// Initializes or resets parameterInfos and parameterData.
		/// </summary>
		private void xU()
		{
			this.resultMetadata = null;
			this.parameterMetadata = null;
			this.statementId = null;
			this.parameterInfos = new meZ[0];
			this.parameterData = new object[0];
		}

		public void xQ()
		{
			this.xU();
			mem buffer = this.w.NN();
			mke writer = mke.W(this.w, buffer);
			mkk part = writer.D(3);
			part.M(this.w.f());
			part.j(this.sql);
			part.e();
			writer.S();
			mex packetOutStream = this.w.S();
			mYn input = packetOutStream.j(buffer.KB(), 0, buffer.Kh());
			this.w.V(buffer);
			mkG msgReader = new mkG((mYY)input);
			msgReader.H();
			// The metadata, statement id and parameter descriptions are taken from the full reply,
			// so the reply must be read completely before they are looked up.
			this.resultMetadata = mkl.Y(msgReader);
			this.statementId = mkl.p(msgReader);
			this.parameterMetadata = mkl.e(msgReader);
			mei warningsPart = mkl.l(msgReader);
			if (warningsPart != null)
			{
				this.w.k((byte[])warningsPart.Y(1));
			}
			msgReader.k();
			if (this.parameterMetadata != null)
			{
				meZ[] descriptions = this.parameterMetadata.S();
				// Only the name and option flag are copied from each parameter description. The
				// data array is sized to match, so indexes line up between the two.
				this.parameterInfos = new meZ[descriptions.Length];
				for (int i = 0; i < descriptions.Length; i++)
				{
					meZ info = new meZ();
					info.dgb = descriptions[i].dgb;
					info.m = descriptions[i].m;
					this.parameterInfos[i] = info;
				}
				this.parameterData = new object[this.parameterInfos.Length];
			}
		}

		public meZ M(int index)
		{
			meZ result;
			// Only the upper bound is checked here. A negative index is not caught by this check.
			if (index >= this.parameterInfos.Length)
			{
				string message = "Invalid parameter index [{0}].";
				object[] args = new object[1];
				args[0] = index;
				throw wH.D(null, message, args);
			}
			result = this.parameterInfos[index];
			return result;
		}

		public void V(int index, object param, int optionFlag)
		{
			if (index >= this.parameterInfos.Length)
			{
				string message = "Invalid parameter index [{0}].";
				object[] args = new object[1];
				args[0] = index;
				throw wH.D(null, message, args);
			}
			// The option flag passed in overwrites the one taken from the prepare reply.
			this.parameterInfos[index].m = optionFlag;
			this.parameterData[index] = param;
		}

		internal override Pq xn()
		{
			mem buffer = this.w.NN();
			mke writer = mke.W(this.w, buffer);
			mkk part = writer.D(13);
			part.T(this.statementId.j());
			part.X(this.parameterData, this.parameterInfos);
			part.e();
			writer.S();
			mex packetOutStream = this.w.S();
			mYn input = packetOutStream.j(buffer.KB(), 0, buffer.Kh());
			this.w.V(buffer);
			mkG msgReader = new mkG((mYY)input);
			if (this.resultMetadata != null)
			{
				msgReader.T(this.resultMetadata.l());
			}
			mle readResult = new mle(msgReader, this.w);
			Fwx[] columns;
			// With no result columns, a column sizing part means this is a DML statement. Its
			// first entry is reported as the update count, and the reply is drained before
			// returning.
			if (this.resultMetadata == null || this.resultMetadata.l() == null)
			{
				mkF columnSizingPart = mkl.W(msgReader);
				if (columnSizingPart != null)
				{
					int updateCount = columnSizingPart.p()[0];
					msgReader.k();
					return new mku(updateCount);
				}
				columns = new Fwx[0];
			}
			else
			{
				columns = mkq.H(this.resultMetadata.l());
			}
			meO functionPart = mkl.u(msgReader);
			mev resultSetIdPart = mkl.c(msgReader);
			Pq returnedResult;
			// An empty result is returned when the reply is already complete or has no result set
			// id. An output parameter part, if present, is still attached to that result.
			if (readResult.e() || resultSetIdPart == null)
			{
				mlq emptyResult = new mlq();
				emptyResult.Ly(this.w);
				mku result = new mku((mlk)emptyResult, columns, this.commandBehavior);
				result.j(msgReader);
				if (functionPart != null)
				{
					functionPart.A(emptyResult);
				}
				returnedResult = result;
			}
			else
			{
				readResult.Kx();
				mlk rows = new mlr(this.w, resultSetIdPart.b(), this.resultMetadata.l());
				mku result = new mku(rows, columns, this.commandBehavior);
				result.j(msgReader);
				if (functionPart != null)
				{
					functionPart.A(rows);
				}
				// Warnings are passed on only for a result backed by a server result set.
				result.p(msgReader.b());
				returnedResult = result;
			}
			return returnedResult;
		}
	}

	/// <summary>
	/// Represents an authentication flow.
	/// </summary>
	internal abstract class mkO
	{
		/// <summary>
		/// The connection properties.
		/// </summary>
		protected internal readonly mln N;

		/// <summary>
		/// Initializes a new instance of the <see cref="mkO"/> class.
		/// </summary>
		/// <param name="connProps">The connection properties</param>
		protected internal mkO(mln connProps)
		{
			this.N = connProps;
		}

		/// <summary>
		/// Runs the authentication.
		/// </summary>
		internal abstract void xU();

		/// <summary>
		/// Gets the command.
		/// </summary>
		/// <returns>The command</returns>
		public abstract mkv xQ();

		/// <summary>
		/// Sends the connect options and follows a redirect if the server asks for one.
		/// </summary>
		/// <param name="cmd">A command</param>
		/// <returns>The new command which should be used later.</returns>
		protected internal mkv M(mkv cmd)
		{
			mem oldBuffer;
			mke writer;
			mkk part;
			mYn input;
			mkG reader;
			men authPart;
			mkv cmd1;
			mkv returnCmd;
			// With no connect options set, nothing is sent and the same command is returned.
			if (this.N.p == null || this.N.p.Length == 0)
			{
				returnCmd = cmd;
			}
			else
			{
				oldBuffer = cmd.NN();
				writer = mke.W(cmd, oldBuffer);
				part = writer.D(82);
				part.X(this.N.p);
				part.e();
				writer.S();
				input = cmd.S().j(oldBuffer.KB(), 0, oldBuffer.Kh());
				cmd.V(oldBuffer);
				reader = new mkG((mYY)input);
				reader.H();
				authPart = (men)reader.W.JO(0).v.JO(0);
				// If the server accepts this connection, the session value from the reply header
				// is stored on the command. Otherwise the old command is closed and the call
				// repeats against the address the server returned, which can chain through several
				// redirects.
				if (authPart.c())
				{
					cmd.S(reader.g().X);
					reader.k();
					returnCmd = cmd;
				}
				else
				{
					cmd.X();
					cmd1 = new mkv(authPart.N(), authPart.T(), this.N);
					cmd1.N(cmd.Nj());
					cmd1.j(cmd.T());
					cmd1.N();
					returnCmd = this.M(cmd1);
				}
			}
			return returnCmd;
		}
	}

	/// <summary>
	/// Represents an authentication flow using SCRAM.
	/// </summary>
	internal sealed class mkT : mkO
	{
		private mkv command;
		private readonly xPS<string, mkZ> auths = new xPS<string, mkZ>();

		/// <summary>
		/// Initializes a new instance of the <see cref="mkT"/> class.
		/// </summary>
		/// <param name="cmd">The parent command.</param>
		/// <param name="connProps">The logon connection properties</param>
		public mkT(mkv cmd, mln connProps) : base(connProps)
		{
			this.command = cmd;
		}

		internal override void xU()
		{
			this.command = this.M(this.command);
			this.RequestChallenge();
			this.SendProof();
		}

		public override mkv xQ()
		{
			mkv stmt = this.command;
			return stmt;
		}

		private void RequestChallenge()
		{
			mkZ sha256Auth = new mqS();
			mkZ pbkdf2Auth = new mqS(true);
			this.auths.CK(sha256Auth.xC(), sha256Auth);
			this.auths.CK(pbkdf2Auth.xC(), pbkdf2Auth);
			mem buffer = this.command.NN();
			mke writer = mke.W(this.command, buffer);
			mkk part = writer.D(65);
			part.X(this.N.i, this.N.w, this.auths);
			part.e();
			writer.S();
			mYn input = this.command.S().j(buffer.KB(), 0, buffer.Kh());
			this.command.V(buffer);
			mkG msgReader = new mkG((mYY)input);
			msgReader.A(this.auths);
			bool canRead;
			do
			{
				canRead = msgReader.p();
			} while (canRead);
			msgReader.k();
			// At least one of the two offered methods must have received a server challenge, or
			// the proof step would have no method to use.
			if (sha256Auth.xs() == null && pbkdf2Auth.xs() == null)
			{
				throw mlH.e(null, "The wrong server challenger has been received.", new object[0]);
			}
		}

		private void SendProof()
		{
			mem buffer = this.command.NN();
			mke writer = mke.W(this.command, buffer);
			mkk part = writer.D(66);
			mkZ selected = null;
			// The first method that received a challenge is chosen. The proof reply is later read
			// with that method.
			foreach (mkZ candidate in this.auths.Values)
			{
				if (candidate.xs() != null)
				{
					selected = candidate;
					break;
				}
			}
			part.e(this.N.i, this.N.w, selected);
			part.e(this.N);
			part.e();
			writer.S();
			mYn input = this.command.S().j(buffer.KB(), 0, buffer.Kh());
			this.command.V(buffer);
			mkG msgReader = new mkG((mYY)input);
			msgReader.k(selected);
			msgReader.H();
			this.command.S(msgReader.g().X);
			msgReader.k();
		}
	}

	/// <summary>
	/// Represents an authentication.
	/// </summary>
	internal abstract class mkZ
	{
		/// <summary>
		/// Generates a binary value to be used in the auth initial request.
		/// </summary>
		/// <param name="credential">The credential</param>
		/// <returns>The local random value as a byte array</returns>
		internal abstract byte[] Ly(byte[] credential);
		/// <summary>
		/// Initializes this object as a client with the reply data from the server.
		/// </summary>
		/// <param name="input">Auth data</param>
		internal abstract void LZ(mYn input);
		internal abstract string xC();
		/// <summary>
		/// Generates a binary value to be used in the auth proof request.
		/// </summary>
		/// <param name="password">The password</param>
		/// <returns>The security materials as a byte array</returns>
		internal abstract byte[] aw(string password);
		/// <summary>
		/// Gets the server challenge.
		/// </summary>
		/// <returns>The server challenge as a byte array</returns>
		internal abstract byte[] xs();
		protected mkZ()
		{
		}

	}

	/// <summary>
	/// Represents the authentication methods "SCRAMSHA256" and "SCRAMPBKDF2SHA256".
	/// </summary>
	internal sealed class mqS : mkZ
	{
		private byte[] clientNonce;

		private byte[] salt;

		private byte[] serverChallenge;

		private readonly bool isPbkdf2;

		private int iterationCount = 0;

		/// <summary>
		/// Initializes a new instance of the <see cref="mqS"/> class.
		/// </summary>
		/// <param name="isPbkdf2">true if pbkdf2 is used</param>
		public mqS(bool isPbkdf2)
		{
			this.isPbkdf2 = isPbkdf2;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="mqS"/> class.
		/// </summary>
		public mqS() : this(false)
		{
		}

		internal override byte[] Ly(byte[] random)
		{
			dvq rng;
			byte[] returnRandom;
			// The nonce is generated once and then reused, so the initial request and the later
			// proof computation see the same client nonce. The credential argument is not used to
			// build it.
			if (this.clientNonce == null)
			{
				rng = new dvq();
				rng.N(64);
				rng.Y();
				this.clientNonce = rng.V();
				returnRandom = this.clientNonce;
			}
			else
			{
				returnRandom = this.clientNonce;
			}
			return returnRandom;
		}

		internal override void LZ(mYn input)
		{
			// The reply holds a field count, then length-prefixed fields in the order salt, server
			// challenge and iteration count. Extra fields are read and discarded. If fewer fields
			// arrive, the matching members keep their previous values, and the iteration count
			// stays at 0.
			int num = mkj.e(input);
			int i = 0;
			while (i < num)
			{
				int length = input.ar();
				byte[] data = input.LL(length);
				if (i == 0)
				{
					this.salt = data;
				}
				if (i == 1)
				{
					this.serverChallenge = data;
				}
				if (i == 2)
				{
					// The third field is decoded as an integer starting at offset 0. This value is
					// used only by the PBKDF2 method.
					this.iterationCount = mYY.V(data, 0);
				}
				i++;
			}
			return;
		}

		internal override string xC()
		{
			string authMethod;
			if (this.isPbkdf2)
			{
				authMethod = "SCRAMPBKDF2SHA256";
			}
			else
			{
				authMethod = "SCRAMSHA256";
			}
			return authMethod;
		}

		/// <summary>
		/// Builds the proof buffer: a 2-byte count of proofs, then for each proof a 1-byte length
		/// followed by the proof bytes. With one proof of 32 bytes the buffer is 2 + 33 = 35 bytes.
		/// </summary>
		internal override byte[] aw(string password)
		{
			byte[] passwordBytes = Yq.Fb(password, "utf-8");
			int numAuth = 1;
			byte[] sec = new byte[2 + 33 * numAuth];
			mkd.QL(sec, 0, numAuth);
			for (int i = 0; i < numAuth; i++)
			{
				byte[] clientProof = mqS.D(this.salt, password, passwordBytes, this.clientNonce, this.serverChallenge, this.isPbkdf2, this.iterationCount);
				sec[2 + i * 33] = 32;
				// The destination offset 2 + i + 1 + i * 32 places proof i right after its length
				// byte. For i = 0 that is offset 3, just past the count and the length byte
				// written at offset 2.
				xuO.X(clientProof, 0, sec, 2 + i + 1 + i * 32, clientProof.Length);
			}
			byte[] _sec_ = sec;
			return _sec_;
		}

		internal override byte[] xs()
		{
			byte[] result = this.serverChallenge;
			return result;
		}

		/// <summary>
		/// Computes the client proof.
		/// </summary>
		/// <param name="serverNonce">The salt sent by the server</param>
		/// <param name="password">The password</param>
		/// <param name="passwordBytes">The byte array of the password</param>
		/// <param name="clientNonce">The client challenge</param>
		/// <param name="serverChallenge">The server challenge</param>
		/// <param name="isPbkdf2">true if pbkdf2 is used</param>
		/// <param name="iterationCount">The iteration count</param>
		/// <returns>The byte array of the client proof</returns>
		protected internal static byte[] D(byte[] serverNonce, string password, byte[] passwordBytes, byte[] clientNonce, byte[] serverChallenge, bool isPbkdf2, int iterationCount)
		{
			dvv sha = new dvv();
			sha.k(2);
			sha.l(false);

			int lengthOfServerNonce = serverNonce.Length;
			int lengthOfClientNonce = clientNonce.Length;
			int lengthOfServerChallenge = serverChallenge.Length;

			byte[] saltedPassword = null;
			// The PBKDF2 method derives a 256-bit key from the salt and the password string using
			// the server's iteration count. The plain method instead uses a single HMAC of the
			// password bytes keyed by the salt.
			if (isPbkdf2)
			{
				saltedPassword = mqS.DeriveKey(serverNonce, password, iterationCount, 256);
			}
			else
			{
				saltedPassword = mqS.ComputeHmac(serverNonce, passwordBytes, sha);
			}

			// The first digest of the salted password is kept as the key used in the final XOR.
			// Hashing that digest again gives the stored key that signs the HMAC input.
			sha.j(saltedPassword);
			sha.H();
			byte[] serverChallengeKey = sha.D();

			sha.j(serverChallengeKey);
			sha.H();
			byte[] storedKey = sha.D();

			// The HMAC input is the salt, then the server challenge, then the client nonce, in
			// that order. The order differs from the parameter order, and the server only accepts
			// the proof if it hashes the same sequence.
			int lengthOfClientProof = lengthOfServerNonce + lengthOfClientNonce + lengthOfServerChallenge;
			byte[] clientProof = new byte[lengthOfClientProof];
			xuO.X(serverNonce, 0, clientProof, 0, lengthOfServerNonce);
			xuO.X(serverChallenge, 0, clientProof, lengthOfServerNonce, lengthOfServerChallenge);
			xuO.X(clientNonce, 0, clientProof, lengthOfServerNonce + lengthOfServerChallenge, lengthOfClientNonce);

			byte[] clientSignature = mqS.ComputeHmac(clientProof, storedKey, sha);

			// The client proof is the client signature XORed byte by byte with the first hash of
			// the salted password. Both arrays are digests from the same hasher, so they have the
			// same length.
			byte[] val = new byte[clientSignature.Length];
			for (int i = clientSignature.Length - 1; i >= 0; i--)
			{
				val[i] = (byte)(clientSignature[i] ^ serverChallengeKey[i]);
			}
			byte[] _val_ = val;
			return _val_;
		}

		/// <summary>
		/// Derives a key with PBKDF2.
		/// </summary>
		/// <param name="data">The salt</param>
		/// <param name="password">The password</param>
		/// <param name="iterationCount">The number of iteration</param>
		/// <param name="outputLengthInBits">The output length in bits</param>
		/// <returns>The derived key</returns>
		private static byte[] DeriveKey(byte[] data, string password, int iterationCount, int outputLengthInBits)
		{
			dvH kdf = new dvH();
			kdf.X(2);
			kdf.f(1);
			kdf.j(outputLengthInBits);
			kdf.T(data);
			kdf.q(password);
			kdf.e(iterationCount);
			kdf.PwL();
			byte[] result = kdf.Pwt();
			return result;
		}

		/// <summary>
		/// Computes a HMAC.
		/// </summary>
		/// <param name="serverProof">The data</param>
		/// <param name="key">The byte array of the key</param>
		/// <param name="sha">The instance of Sha required for computing</param>
		/// <returns>The byte array of the HMAC</returns>
		private static byte[] ComputeHmac(byte[] serverProof, byte[] key, dvv sha)
		{
			byte[] ipad, opad;
			int i;
			byte[] b;
			// Keys longer than the 64-byte block are hashed down first. Shorter keys are left as
			// they are and padded, because the XOR loop below only touches the first key.Length
			// bytes of the pads.
			if (key.Length > 64)
			{
				sha.c(key);
				sha.H();
				key = sha.D();
			}

			ipad = new byte[64];
			opad = new byte[64];

			for (i = 0; i < 64; i++)
			{
				ipad[i] = 0x36;
				opad[i] = 0x5C;
			}
			for (i = (key.Length) - 1; i >= 0; i--)
			{
				ipad[i] = (byte)(ipad[i] ^ key[i]);
				opad[i] = (byte)(opad[i] ^ key[i]);
			}

			// Inner pass: hash(ipad || data). The outer pass then hashes opad || inner digest,
			// which gives the standard two-pass HMAC over a 64-byte block.
			b = new byte[serverProof.Length + 64];
			xuO.X(ipad, 0, b, 0, 0x40);
			xuO.X(serverProof, 0, b, 0x40, serverProof.Length);
			sha.j(b);
			sha.H();
			serverProof = sha.D();

			b = new byte[serverProof.Length + 64];
			xuO.X(opad, 0, b, 0, 0x40);
			xuO.X(serverProof, 0, b, 0x40, serverProof.Length);
			sha.j(b);
			sha.H();
			byte[] clientProof = sha.D();

			return clientProof;
		}
	}

	internal sealed class mqF : mkO
	{
		private readonly vT accessToken;

		public mqF(mln connProps, vT accessToken) : base(connProps)
		{
			this.accessToken = accessToken;
		}

		internal override void xU()
		{
			mYw assertionProvider = new mYw(this.accessToken);
			wr logger = this.accessToken.QC();
			if (logger != null)
			{
				string assertion = assertionProvider.Lx(null);
				// The assertion is masked before it is logged, so only whether one exists is
				// recorded.
				logger.nO(5, "", "OKTA SAML Assertion:" + (string.IsNullOrEmpty(assertion) ? "" : "********"));
			}
		}

		public override mkv xQ()
		{
			mkv command = null;
			return command;
		}
	}
}
