/*
 * Executes a SQL statement over the connection's channel. T binds the connection, text and logger,
 * aL and kw build the parameter list, and da resolves the text before sending it and reading the
 * reply. kn writes the resolved text into X, with parameter values substituted as literals, and LV
 * then quotes identifiers in it; every send reads X, so kn must run first. When the server answers
 * with a local-file request, da streams the named file in length-prefixed chunks. km runs batches
 * in three shapes, kz prepares the text, and Lq closes a server statement by id.
 */
using System;

namespace dmp200O
{
	internal class VVt
	{
	   /// <summary>
	   /// Statement text exactly as given to T, before any resolution.
	   /// </summary>
	   protected internal string n;

	   protected internal VhO C;

	   /// <summary>
	   /// Parameters in the order placeholders consume them; W replaces the whole list.
	   /// </summary>
	   protected internal Ohs<VVB> I;

	   /// <summary>
	   /// Logger, kept only if its X() reported tracing enabled when T ran. A null value here means
	   /// no tracing calls are made.
	   /// </summary>
	   protected internal VVx cni;
	   /// <summary>
	   /// Resolved SQL that da sends; kn rebuilds it on every execution.
	   /// </summary>
	   protected internal IsU X = new IsU();

	   public VVt()
	   {
		  this.I = new Ohs<VVB>();
	   }

	   public void T(VhO connection, string sql, VVx logger)
	   {
		  this.C = connection;
		  bool noTrace = logger == null || !logger.X();
		  if (!noTrace)
		  {
			 cni = logger;
		  }
		  else
		  {
			 cni = null;
		  }

		  n = sql;
		  // Clears any resolved text left over from a previous statement.
		  X.B();
	   }

	   public virtual void aL(int direction, int sqlType, string name, string value)
	   {
		  VVB parameter = new VVB(name, direction, sqlType, value);
		  this.I.Add(parameter);
	   }

	   public void kw(string name)
	   {
		  VVB parameter = new VVB(name);
		  this.I.Add(parameter);
	   }

	   /// <summary>
	   /// Without a reader, only the status from VVr.N is checked. A status of 0 returns, 255
	   /// throws, and any other value returns silently.
	   /// </summary>
	   public virtual void da(Vhe reader, bool schemaOnly)
	   {
		  bool check = cni != null;
		  if (check)
		  {
			 cni.YV(2, "Statement", "Execute");
			 cni.YV(3, "SQL", n);
		  }

		  // Execution needs an open channel; a null one throws before any SQL is resolved.
		  VhN channel = this.C.G();
		  check = channel == null;
		  if (check)
		  {
			 throw VCN.y("Execute", "The connection is not open.", new object[0]);
		  }

		  VCO encoder = this.C.dG();
		  try
		  {
			 VCx packet = new VCx();
			 // The order matters here: kn fills X with substituted text, then LV rewrites
			 // backtick-containing identifier tokens in that result.
			 this.kn(schemaOnly);
			 this.X.O(this.LV(this.X.v()));
			 check = cni != null;
			 if (check)
			 {
				cni.YV(3, "Resolved SQL", this.X.v());
			 }

			 VVr.s(this.X.v(), encoder, packet);
			 byte[] request = packet.P(0);
			 channel.X(request, true);
			 Vhh response = channel.Q();
			 byte[] header = response.s(true, true);
			 int length = header.Length;
			 // Status 251 is a request for a local file. The file name is read after skipping 5
			 // bytes, and the file is sent only if the resolved SQL names it.
			 check = VVr.N(header, length) == 251;
			 if (check)
			 {
				response.O(true);
				VCs stream = new VCs(header);
				stream.kp(5);
				string fileName = VVM.N((VCt)stream, this.C.dc());
				check = this.IsRequestedFile(this.X.v(), fileName);
				if (!check)
				{
				   // The refusal is an empty packet whose header carries the next sequence number.
				   // The server's answer is read and discarded before the exception is thrown.
				   byte[] empty = new byte[4];
				   empty[3] = (byte)(header[3] + 1);
				   channel.X(empty, true);
				   Vhh reply = channel.Q();
				   reply.O(true);
				   throw new Cg("Statement", "The server requested a local file that the statement does not name.");
				}

				Iwr file = null;
				try
				{
				   file = new IPY(fileName);
				   byte sequence = header[3];
				   // Each chunk is a 4-byte header plus at most 1048564 payload bytes. A 100-byte
				   // file gets a 104-byte buffer, and any file larger than 1048564 bytes gets
				   // 1048568.
				   byte[] buffer = new byte[file.oz() > 1048564 ? 1048568 : file.oz() + 4];
				   int read;
				   while ((read = file.Vg(buffer, 4, buffer.Length - 4)) > 0)
				   {
					  // A shorter read gets its own 3-byte little-endian length. A 300-byte read
					  // writes 44, 1, 0 and then the next sequence byte, and it is copied into an
					  // exact-size array when it is smaller than the buffer.
					  check = read < 1048564;
					  if (check)
					  {
						 buffer[0] = (byte)(0xFF & read);
						 buffer[1] = (byte)(0xFF & (read >> 8));
						 buffer[2] = (byte)(0xFF & (read >> 16));
						 buffer[3] = sequence = (byte)(sequence + 1);
						 check = read + 4 != buffer.Length;
						 if (check)
						 {
							byte[] chunk = new byte[read + 4];
							IAg.O(buffer, 0, chunk, 0, chunk.Length);
							channel.X(chunk, false);
						 }
						 else
						 {
							channel.X(buffer, false);
						 }
					  }
					  else
					  {
						 // A full read writes fixed length bytes, which are 1048564 in the same
						 // little-endian layout.
						 buffer[0] = 0xf4;
						 buffer[1] = 0xFF;
						 buffer[2] = 0x0f;
						 buffer[3] = sequence = (byte)(sequence + 1);
						 channel.X(buffer, false);
					  }
				   }

				   // An empty packet carrying the next sequence number ends the upload. The
				   // server's reply to it replaces response for the checks below.
				   byte[] terminator = new byte[4];
				   terminator[3] = sequence = (byte)(sequence + 1);
				   channel.X(terminator, true);
				   response = channel.Q();
				}
				finally
				{
				   // The file is closed even when sending or reading fails.
				   check = file != null;
				   if (check)
				   {
					  file.ka();
				   }
				}
			 }

			 check = reader != null;
			 if (check)
			 {
				reader.s(this.C, response);
			 }
			 else
			 {
				byte[] data = response.O(true);
				int dataLength = data.Length;
				int status = VVr.N(data, dataLength);
				check = status == 0;
				if (check)
				{
				   return;
				}

				check = status == 255;
				if (check)
				{
				   VCC errorPacket = VVM.T(new VCs(data), this.C.j(), this.C.dc());
				   // Error number 1053 raises OVZ; every other error reply raises Cg.
				   check = errorPacket.F() == 1053;
				   if (check)
				   {
					  throw new OVZ("Statement", errorPacket.s());
				   }

				   throw new Cg("Statement", errorPacket.s());
				}
			 }
		  }
		  catch (VCj error)
		  {
			 // VCj failures are rethrown as Cg carrying VCV.v's text.
			 throw new Cg("Statement", VCV.v(error));
		  }
	   }

	   public void ku(Vhe reader)
	   {
		  this.B(reader, false);
	   }

	   /// <summary>
	   /// Unlike da alone, this path calls reader.B() afterwards, so a null reader throws here.
	   /// </summary>
	   public void B(Vhe reader, bool schemaOnly)
	   {
		  this.da(reader, schemaOnly);
		  reader.B();
	   }

	   /// <summary>
	   /// Dispatch is by runtime type. VVj runs as one text request, VVL as one packet with one
	   /// reply per entry, and anything else is cast to VVg and sent entry by entry.
	   /// </summary>
	   public void km(VVw a)
	   {
		  bool b = a is VVj;
		  if (b)
		  {
			 this.ExecuteBatchText((VVj)a);
		  }
		  else
		  {
			 b = a is VVL;
			 if (b)
			 {
				this.ExecuteBatchPacket(a);
			 }
			 else
			 {
				this.ExecuteBatchItems((VVg)a);
			 }
		  }
	   }

	   /// <summary>
	   /// The whole batch text from Q() is encoded into one request, so there is a single reply and
	   /// its outcome is copied to every entry.
	   /// </summary>
	   private void ExecuteBatchText(VVj batch)
	   {
		  int count = batch.A();
		  VVU statement = (VVU)batch.I();
		  VCO encoder = batch.h.s().c().dG();
		  VCx packet = new VCx();
		  VVr.s(batch.Q(), encoder, packet);
		  byte[] request = packet.P(0);
		  batch.M().LR(request);
		  VCr command = batch.M();
		  VhN channel = this.C.G();
		  Vhh response = channel.X(command.Jw(), true);
		  bool check = response == null;
		  if (check)
		  {
			 throw new Cg("Statement", "No expected response packet from server.");
		  }

		  System.Text.Encoding encoding = this.C.dc();
		  int serverFlags = this.C.j();
		  byte[] data = response.O(true);
		  int affected = 0;
		  System.Exception error = null;
		  int status = VVr.N(data, data.Length);
		  check = status == 0;
		  if (check)
		  {
			 VCL okPacket = VVM.F(new VCs(data), serverFlags, encoding);
			 affected = okPacket.l();
		  }
		  else
		  {
			 check = status == 255;
			 if (check)
			 {
				VCC errorPacket = VVM.T(new VCs(data), serverFlags, encoding);
				error = new Cg("Statement", errorPacket.s());
			 }
		  }

		  // A positive count is clamped to 1. With 3 entries and 5 rows changed, each entry gets
		  // 1; on an error, each gets 0 and the same exception.
		  check = affected > 0;
		  if (check)
		  {
			 affected = 1;
		  }

		  for (int index = 0; index < count; index++)
		  {
			 batch.l(affected, error);
		  }

		  // When the batch carries a VVU statement, its id is closed with Lq after the results are
		  // handed out.
		  check = statement != null;
		  if (check)
		  {
			 this.Lq(statement.A());
		  }
	   }

	   /// <summary>
	   /// Sends one request and reads one reply per entry. A null reply throws and stops the loop,
	   /// so later entries get no result.
	   /// </summary>
	   private void ExecuteBatchItems(VVg batch)
	   {
		  int count = batch.A();
		  VhN channel = this.C.G();
		  System.Text.Encoding encoding = this.C.dc();
		  int serverFlags = this.C.j();
		  bool check;
		  for (int index = 0; index < count; index++)
		  {
			 VCr command = batch.s(index);
			 Vhh response = channel.X(command.Jw(), true);
			 check = response == null;
			 if (check)
			 {
				throw new Cg("Statement", "No expected response packet from server.");
			 }

			 byte[] data = response.O(true);
			 int affected = 0;
			 System.Exception error = null;
			 int status = VVr.N(data, data.Length);
			 // Status 0 reads the affected count from the OK data, and 255 builds a Cg for this
			 // entry. Any other status leaves the count at 0 with no error.
			 check = status == 0;
			 if (check)
			 {
				VCL okPacket = VVM.F(new VCs(data), serverFlags, encoding);
				affected = okPacket.l();
			 }
			 else
			 {
				check = status == 255;
				if (check)
				{
				   VCC errorPacket = VVM.T(new VCs(data), serverFlags, encoding);
				   error = new Cg("Statement", errorPacket.s());
				}
			 }

			 batch.l(affected, error);
		  }

		  VVU statement = (VVU)batch.I();
		  check = statement != null;
		  if (check)
		  {
			 this.Lq(statement.A());
		  }
	   }

	   /// <summary>
	   /// Sends the batch's single command once, then calls response.O(true) once per entry and
	   /// hands each result to batch.l in order.
	   /// </summary>
	   private void ExecuteBatchPacket(VVw batch)
	   {
		  int count = batch.A();
		  VVU statement = (VVU)batch.I();
		  VCr command = batch.M();
		  VhN channel = this.C.G();
		  Vhh response = channel.X(command.Jw(), true);
		  bool check = response == null;
		  if (check)
		  {
			 throw new Cg("Statement", "No expected response packet from server.");
		  }

		  System.Text.Encoding encoding = this.C.dc();
		  int serverFlags = this.C.j();
		  for (int index = 0; index < count; index++)
		  {
			 byte[] data = response.O(true);
			 int affected = 0;
			 System.Exception error = null;
			 int status = VVr.N(data, data.Length);
			 check = status == 0;
			 if (check)
			 {
				VCL okPacket = VVM.F(new VCs(data), serverFlags, encoding);
				affected = okPacket.l();
			 }
			 else
			 {
				check = status == 255;
				if (check)
				{
				   VCC errorPacket = VVM.T(new VCs(data), serverFlags, encoding);
				   error = new Cg("Statement", errorPacket.s());
				}
			 }

			 batch.l(affected, error);
		  }

		  check = statement != null;
		  if (check)
		  {
			 this.Lq(statement.A());
		  }
	   }

	   public void W()
	   {
		  this.I = new Ohs<VVB>();
	   }

	   /// <summary>
	   /// Prepares the text on the server with identifiers quoted by LV but no parameters
	   /// substituted. On status 0 the reader receives the prepared result's X(), then the reply,
	   /// then its I() and s(). A null channel makes this do nothing.
	   /// </summary>
	   public void kz(Vhe reader)
	   {
		  bool check = cni != null;
		  if (check)
		  {
			 cni.YV(2, "Statement", "Prepare");
			 cni.YV(3, "SQL", n);
		  }

		  VhN channel = this.C.G();
		  check = channel != null;
		  if (check)
		  {
			 VCF command = new VCF();
			 VVM.r(command, this.LV(n), this.C.ds());
			 byte[] request = VVM.O(command.Jw(), 0);
			 Vhh response = channel.X(request, true);
			 check = response == null;
			 if (check)
			 {
				throw new Cg("Statement", "No expected response packet from server.");
			 }

			 byte[] data = response.O(true);
			 int status = VVM.j(data);
			 check = status == 0;
			 if (check)
			 {
				VCg prepared = VVM.M(new VCs(data));
				reader.y(prepared.X());
				reader.s(this.C, response);
				reader.P(prepared.I(), prepared.s());
			 }
			 else
			 {
				check = status == 255;
				if (check)
				{
				   VCC errorPacket = VVM.T(new VCs(data), this.C.j(), this.C.dc());
				   throw new Cg("Statement", errorPacket.O());
				}
			 }
		  }
	   }

	   /// <summary>
	   /// Sends the close command for statementId and reads no reply. Any failure is rethrown
	   /// through VCN.y with the id and NU.Ju's error text.
	   /// </summary>
	   public void Lq(int statementId)
	   {
		  bool check = cni != null;
		  if (check)
		  {
			 cni.YV(2, "Statement", "Close");
		  }

		  try
		  {
			 VhN channel = this.C.G();
			 check = channel != null;
			 if (check)
			 {
				VCF command = new VCF();
				VVM.Q(command, statementId);
				byte[] request = VVM.O(command.Jw(), 0);
				channel.X(request, false);
			 }
		  }
		  catch (Exception ex)
		  {
			 throw VCN.y("Statement", "Failure closing statement. Statement id: {0}, error: {1}", new object[] {statementId, NU.Ju(ex)});
		  }
	   }

	   /// <summary>
	   /// With schemaOnly set and a SELECT, the text is cut so that it returns no rows. SELECT a
	   /// FROM t LIMIT 10 becomes SELECT a FROM t LIMIT 0, and SELECT a FROM t gets LIMIT 0
	   /// appended. Other statements fall through to parameter substitution.
	   /// </summary>
	   protected internal virtual void kn(bool schemaOnly)
	   {
		  OLL tokenizer = new OLL(n);
		  IsU resolved = new IsU();
		  int parameterIndex = 0;
		  bool check = schemaOnly;
		  if (check)
		  {
			 try
			 {
				OLw token = tokenizer.y();
				check = token.T("SELECT");
				if (check)
				{
				   while (!tokenizer.v())
				   {
					  token = tokenizer.y();
					  check = token.T("LIMIT") && !token.blj;
					  if (check)
					  {
						 this.X.O(tokenizer.c());
						 this.X.r(" 0");
						 return;
					  }
				   }

				   this.X.O(n);
				   this.X.r(" LIMIT 0");
				   return;
				}
			 }
			 catch (Exception ex)
			 {
				throw new Cg("Resolve", VCV.v(ex));
			 }
		  }

		  // With no parameters the text is used unchanged; otherwise each token for which r() is
		  // true is replaced, in order.
		  check = this.I.ef() > 0;
		  if (check)
		  {
			 while (!tokenizer.v())
			 {
				try
				{
				   OLw token = tokenizer.y();
				   check = token.r();
				   if (check)
				   {
					  VVB parameter;
					  // A ? takes the next parameter by position, and any other placeholder is
					  // looked up by name. parameterIndex counts both kinds, so a ? that follows
					  // one named placeholder takes the second list entry.
					  check = token.w.Equals("?");
					  if (check)
					  {
						 check = parameterIndex >= this.I.ef();
						 if (check)
						 {
							throw VCN.y("Resolve", "The input parameter counts do not match.", new object[0]);
						 }

						 parameter = this.I.Sh(parameterIndex);
					  }
					  else
					  {
						 parameter = this.FindParameter(token.w);
						 check = parameter == null;
						 if (check)
						 {
							// When C.Q() is false, an unknown name becomes a raw entry and its
							// text stays as written; otherwise the unknown name is an error.
							check = !this.C.Q();
							if (check)
							{
							   parameter = new VVB(token.w);
							}
							else
							{
							   throw VCN.y("Resolve", "The parameter '{0}' could not be found.", new object[] {token.w});
							}
						 }
					  }

					  int tokenLength = token.w.Length;
					  // c() returns text that ends with the current token. Trimming the token's
					  // length copies only the text that precedes the placeholder.
					  IsU preceding = new IsU();
					  preceding.O(tokenizer.c());
					  preceding.M(0, preceding.y() - tokenLength);
					  resolved.r(preceding.v());
					  check = parameter.c();
					  if (check)
					  {
						 resolved.r(parameter.M());
						 resolved.r(" ");
					  }
					  else
					  {
						 // Every value is followed by a space. For a = ? AND b = ? with a bare 5
						 // and a quoted it's, the output is a = 5  AND b = 'it''s' .
						 string value = parameter.P();
						 check = value != null;
						 if (check)
						 {
							check = parameter.I();
							if (check)
							{
							   resolved.r("'");
							   resolved.r(this.EscapeString(parameter.P()));
							   resolved.r("' ");
							}
							else
							{
							   resolved.r(parameter.P());
							   resolved.r(" ");
							}
						 }
						 else
						 {
							resolved.r("NULL ");
						 }
					  }

					  tokenizer.vk();
					  parameterIndex++;
				   }
				}
				catch (Exception ex)
				{
				   // Every failure while resolving, including the count and name errors thrown
				   // above, is rethrown as Cg.
				   throw new Cg("Resolve", VCV.v(ex));
				}
			 }

			 // Appends whatever text follows the last placeholder.
			 resolved.r(tokenizer.c());
			 this.X.O(resolved.v());
		  }
		  else
		  {
			 this.X.O(this.n);
		  }
	   }

	   /// <summary>
	   /// Normally NUL, newline, carriage return and backslash get a backslash form and a quote is
	   /// doubled, so a\b'c becomes a\\b''c. When sql_mode contains NO_BACKSLASH_ESCAPES, only
	   /// quotes are doubled. A value for which NU.Iz is true is returned unchanged.
	   /// </summary>
	   protected string EscapeString(string value)
	   {
		  bool skip = NU.Iz(value) || IsNoBackslashEscapes();
		  string escaped;
		  if (!skip)
		  {
			 IPL builder = new IPL();
			 for (int index = 0; index < value.Length; index++)
			 {
				char ch = value[index];
				switch (ch)
				{
				   case '\0':
					  builder.ou('\\');
					  builder.ou('0');
					  break;
				   case '\n':
					  builder.ou('\\');
					  builder.ou('n');
					  break;
				   case '\r':
					  builder.ou('\\');
					  builder.ou('r');
					  break;
				   case '\\':
					  builder.ou('\\');
					  builder.ou('\\');
					  break;
				   case '\'':
					  builder.ou('\'');
					  builder.ou('\'');
					  break;
				   default:
					  builder.ou(ch);
					  break;
				}
			 }

			 escaped = builder.ToString();
		  }
		  else
		  {
			 escaped = NU.Iz(value) ? value : value.Replace("'", "''");
		  }

		  return escaped;
	   }

	   /// <summary>
	   /// Accepts the file only when the resolved SQL contains its name, either as written or in
	   /// escaped form; any other requested file is refused.
	   /// </summary>
	   private bool IsRequestedFile(string sql, string fileName)
	   {
		  bool empty = NU.Iz(sql) || NU.Iz(fileName);
		  if (empty)
		  {
			 return false;
		  }

		  return sql.IndexOf(fileName, StringComparison.Ordinal) >= 0
			 || sql.IndexOf(this.EscapeString(fileName), StringComparison.Ordinal) >= 0;
	   }

	   private bool IsNoBackslashEscapes()
	   {
		  // The mode is read from the connection through C.fG; a null value counts as the flag not
		  // being set.
		  string sqlMode = this.C.fG("sql_mode");
		  bool result = sqlMode != null && sqlMode.Contains("NO_BACKSLASH_ESCAPES");
		  return result;
	   }

	   /// <summary>
	   /// Strips one leading @ before comparing. The first matching name wins, so duplicate names
	   /// resolve to the earliest entry.
	   /// </summary>
	   private VVB FindParameter(string name)
	   {
		  VVB result;
		  bool check = this.I != null;
		  if (check)
		  {
			 string lookup = name;
			 check = lookup.StartsWith("@");
			 if (check)
			 {
				lookup = IPN.c(lookup, 1);
			 }

			 for (int index = 0; index < this.I.ef(); index++)
			 {
				VVB parameter = this.I.Sh(index);
				check = IPN.E(lookup, parameter.M());
				if (check)
				{
				   result = parameter;
				   return result;
				}
			 }
		  }

		  result = null;
		  return result;
	   }

	   /// <summary>
	   /// Rewrites each OgO.pPb token that contains a backtick, so a`b becomes a space followed by
	   /// `a``b`. Text between such tokens is copied unchanged. If tokenizing throws, the failure
	   /// is logged when tracing is on and the input is returned as it was.
	   /// </summary>
	   public string LV(string sql)
	   {
		  string result;
		  try
		  {
			 IPL builder = new IPL();
			 bool check = NU.Iz(sql);
			 if (!check)
			 {
				OLL tokenizer = new OLL(sql);
				int copied = 0;
				while (!tokenizer.v())
				{
				   int start = tokenizer.E();
				   OLw token = tokenizer.y();
				   check = token.F == OgO.pPb;
				   if (check)
				   {
					  check = token.w.IndexOf('`') > -1;
					  if (check)
					  {
						 builder.ou(IPN.y(sql, copied, start));
						 string quoted = token.w.Replace("`", "``");
						 builder.ou(" `").ou(quoted).ou("`");
						 copied = tokenizer.E();
					  }
				   }
				}

				check = copied < sql.Length;
				if (check)
				{
				   builder.ou(IPN.y(sql, copied, sql.Length));
				}
			 }

			 result = builder.ToString();
		  }
		  catch (Exception ex)
		  {
			 bool hasLogger = this.cni != null;
			 if (hasLogger)
			 {
				this.cni.YV(3, "Statement", "EncodeIdentifiers failed." + ex.Message);
			 }

			 result = sql;
		  }

		  return result;
	   }
	}
}
