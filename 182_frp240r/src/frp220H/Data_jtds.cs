/*
 * Two pieces of work share this code. The first uploads named content items to AWS S3: Cxf gathers
 * items, builds a client from CxM's settings, sends one request per item and blocks on a Cxk
 * listener until every item completes or an error is recorded. The second is a set of message
 * exchanges built on CxP. Each one sends a batch of messages, reads one response, passes it to AM
 * and then JR, and keeps going until JR returns null. Subclasses supply the first message, any
 * follow-ups and the reaction to each response (handshake, SSL, terminate, query, extended query,
 * prepare, bind, close, copy). CPd and CPk serialize each message as an optional type byte, a
 * big-endian length and a body encoded with the session's encoding.
 */
using frp220H;
namespace frp220H
{
 internal class Cxf : Cxj
 {
  private CxM settings;
  private Cbf connection;
  /// <summary>
  /// Returns a new, unconfigured uploader; TA must be called on it before qb.
  /// </summary>
  public Cxj qw()
  {
   Cxj uploader = new frp220H.Cxf();
   return uploader;
  }
  public CQH TG(CbS source)
  {
   CQH reader = new frp220H.CQU(source);
   return reader;
  }
  /// <summary>
  /// Must run before qb, which reads both settings and connection; until then they are null.
  /// </summary>
  public void TA(Cbf owner)
  {
   settings = new frp220H.CxM(owner);
   connection = owner;
  }
  /// <summary>
  /// Nothing is sent here. The item is only queued until qb runs.
  /// </summary>
  public void AK(string name, GHf content)
  {
   uploads.Add(new frp220H.CxQ(name, content));
  }
  /// <summary>
  /// Copies bucket, region, access key and secret key from the settings into the client options,
  /// uploads every queued item, then waits for the listener. The finally block closes the client
  /// even when sending or waiting throws.
  /// </summary>
  public void qb()
  {
   frp220H.CaH options = new frp220H.CaH();
   options.d = settings.t();
   options.o = settings.m();
   options.x = settings.f();
   options.V = settings.k();
   frp220H.Caf client = frp220H.Caf.O(options, connection.Mv());
   try {
    // The listener is built with uploads.cv() before any request goes out, so it already holds its
    // countdown when completions start arriving.
    frp220H.Cxk listener = new frp220H.Cxk(uploads.cv(), connection);
    client.k(listener);
    using (GlZ<frp220H.CxQ> items = uploads.U()) {
     while (items.MoveNext()) {
      frp220H.CxQ upload = items.Current;
      frp220H.CaQ request = new frp220H.CaQ(upload.y());
      request.g(upload.x());
      // Every request gets the same upload path from the settings; only the name and content
      // differ per item.
      request.I(settings.j());
      client.qA(request);
     }
    }
    // Blocks until all completions are counted or an error is recorded, and throws in the error
    // case.
    listener.d();
   }
   finally {
    client.a();
   }
  }
  /// <summary>
  /// AK appends to this list; qb reads the list but does not remove anything from it.
  /// </summary>
  private TQO<frp220H.CxQ> uploads = new TQO<frp220H.CxQ>();
  public Cxf()
  {
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Counts upload completions down to zero and lets one caller wait for that point or for a
 /// recorded failure.
 /// </summary>
 internal class Cxk : frp220H.Cxd
 {
  private int remaining;
  private Cbf connection;
  private string error;
  private bool completed;
  private object sync = new object();
  public Cxk(int count, Cbf owner)
  {
   remaining = count;
   // A count of zero or less starts out completed, so d returns at once when nothing was queued.
   completed = count <= 0;
   connection = owner;
  }
  public void TL(frp220H.CaQ request)
  {
  }
  /// <summary>
  /// With a count of 3, the third call brings remaining to 0, sets completed and calls CSQ.d on the
  /// lock object so the waiter in d wakes up.
  /// </summary>
  public void Tc(frp220H.CaQ request)
  {
   lock (sync) {
    remaining--;
    if (remaining <= 0) {
     completed = true;
     frp220H.CSQ.d(sync);
    }
   }
  }
  /// <summary>
  /// Records a failure message without taking the lock or calling CSQ.d; d sees it the next time
  /// its loop checks. A CaQ failure supplies its exception message, and any other case keeps the
  /// earlier error.
  /// </summary>
  public void TX(object request)
  {
   if (request is frp220H.CaQ) {
    System.Exception failure = ((frp220H.CaN)request).k();
    error = failure != null ? failure.Message : null;
   }
   // Makes sure a failure always leaves a non-null error, so d is certain to throw.
   if (error == null) {
    error = "Unrecognized issue while uploading to AWS S3.";
   }
  }
  public void TS(frp220H.CaM progress)
  {
  }
  public void TR(frp220H.CaM progress)
  {
  }
  /// <summary>
  /// Waits while neither completion nor an error is set, calling CSQ.r(sync, 1) on each pass.
  /// </summary>
  public void d()
  {
   lock (sync) {
    while (!completed && error == null) {
     frp220H.CSQ.r(sync, 1);
    }
   }
   // This check runs after the wait, so a recorded error wins even if every completion also
   // arrived.
   if (error != null) {
    throw new System.Exception(error);
   }
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Reads region and credentials by property name, and bucket and path from the owner, once at
 /// construction; later changes on the owner are not seen.
 /// </summary>
 internal class CxM
 {
  private Cbf connection;
  private string bucket;
  private string uploadPath;
  private string region;
  private string accessKey;
  private string secretKey;
  public CxM(Cbf owner)
  {
   PH properties = owner.Mv();
   region = properties.eo("AWSRegion");
   accessKey = properties.eo("AWSAccessKey");
   secretKey = properties.eo("AWSSecretKey");
   bucket = owner.MB();
   uploadPath = owner.Mc();
   connection = owner;
  }
  public string t()
  {
   string value = bucket;
   return value;
  }
  public string j()
  {
   string value = uploadPath;
   return value;
  }
  public string m()
  {
   string value = region;
   return value;
  }
  public string f()
  {
   string value = accessKey;
   return value;
  }
  public string k()
  {
   string value = secretKey;
   return value;
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Pairs an item name (y) with its content (x) for one upload request.
 /// </summary>
 internal class CxQ
 {
  private string name;
  private GHf content;
  public CxQ(string fileName, GHf data)
  {
   content = data;
   name = fileName;
  }
  public GHf x()
  {
   GHf value = content;
   return value;
  }
  public string y()
  {
   string value = name;
   return value;
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Shared driver for one exchange over a stream. H stores the context and channel, runs TF and
 /// returns the first message from To, then j runs the send-and-receive loop. The virtual hooks
 /// default to doing nothing, so subclasses override only what they need.
 /// </summary>
 internal abstract class CxP<Cxb> : frp220H.Cxx where Cxb : frp220H.COi
 {
  /// <summary>
  /// Stays null until H runs; every hook receives this value.
  /// </summary>
  private Cxb context;
  private frp220H.CYk channel;
  /// <summary>
  /// Gets the last message sent and the response to it. Returning a message starts another round;
  /// returning null ends j.
  /// </summary>
  protected internal abstract frp220H.CPk JR(Cxb target, frp220H.CPk message, frp220H.CYP response);
  protected internal abstract frp220H.CPk To(Cxb target);
  public frp220H.CYk f()
  {
   frp220H.CYk value = channel;
   return value;
  }
  /// <summary>
  /// Each round adds the message and every follow-up from AZ to pending, then writes them together.
  /// For example, if AZ gives B after A and null after B, then A and B go out in a single write.
  /// Only the last message of the batch decides what happens next.
  /// </summary>
  internal void j(frp220H.CPk first, frp220H.CYk stream)
  {
   frp220H.CPk message = first;
   while (message != null) {
    pending.Add(message);
    frp220H.CPk next = NextMessage(message);
    while (next != null) {
     message = next;
     pending.Add(message);
     next = NextMessage(message);
    }
    SendMessages(pending, stream);
    // Clearing keeps the next round from writing this batch again.
    pending.Clear();
    // CbC and CPP end the exchange right after they are sent, and no response is read.
    if (message is frp220H.CbC || message is frp220H.CPP) {
     return;
    }
    // After a CbT nothing is read from the stream; JR gets a fresh CYr instead.
    if (message is frp220H.CbT) {
     message = HandleResponse(message, new frp220H.CYr());
    } else {
     // Exactly one response is read per round. A JR that returns the shared CPk.w forces one more
     // round and therefore one more read.
     frp220H.CYP response = Receive(stream);
     ProcessResponse(response);
     message = HandleResponse(message, response);
    }
   }
  }
  private frp220H.CPk NextMessage(frp220H.CPk message)
  {
   frp220H.CPk next = AZ(context, message);
   return next;
  }
  private frp220H.CPk HandleResponse(frp220H.CPk message, frp220H.CYP response)
  {
   frp220H.CPk next = JR(context, message, response);
   return next;
  }
  private void ProcessResponse(frp220H.CYP response)
  {
   AM(context, response);
  }
  /// <summary>
  /// Serializes each message into the reusable buffer and writes the whole batch once. Example:
  /// with a 100-byte buffer, a 30-byte message and then a 90-byte one make 120; the buffer grows to
  /// 240 with the first 30 bytes kept, and length ends at 120.
  /// </summary>
  private void SendMessages(TQO<frp220H.CPk> messages, frp220H.CYk stream)
  {
   int length = 0;
   using (GlZ<frp220H.CPk> items = messages.U()) {
    while (items.MoveNext()) {
     frp220H.CPk message = items.Current;
     // Messages whose kind is CwP.k are skipped entirely and never serialized.
     if (message.qG().U(frp220H.CwP.k)) {
      continue;
     }
     // p has to run before H(), because it stores the encoding and builds the payload that H()
     // returns.
     message.p(null, (frp220H.COi)context);
     if (frp220H.CSQ.f) {
      frp220H.CSQ.Q(6, context.a(), "Client: {0}", new object[] { "connection(" + context.a().l() + ") [" + ToString() + "]" + message });
     }
     byte[] bytes = message.H();
     int total = length + bytes.Length;
     if (total > buffer.Length) {
      byte[] larger = new byte[total * 2];
      frp220H.Glx.B(buffer, 0, larger, 0, length);
      buffer = larger;
     }
     frp220H.Glx.B(bytes, 0, buffer, length, bytes.Length);
     length = total;
    }
   }
   // If every message was skipped, nothing is written.
   if (length > 0) {
    stream.V(buffer, length);
   }
  }
  private frp220H.CYP Receive(frp220H.CYk stream)
  {
   frp220H.CYP response = frp220H.CYP.j((frp220H.COi)context, stream, ToString());
   return response;
  }
  private void NotifyStart()
  {
   TF(context);
  }
  /// <summary>
  /// Must be called before j, since j and all hooks use the context and channel stored here; TF
  /// runs before To builds the first message.
  /// </summary>
  internal frp220H.CPk H(Cxb target, frp220H.CYk stream)
  {
   context = target;
   channel = stream;
   NotifyStart();
   frp220H.CPk first = To(target);
   return first;
  }
  internal bool l()
  {
   bool result = TY(context);
   return result;
  }
  /// <summary>
  /// Stores Li's result as the continuation. A flush request is honored only when context.qT() is
  /// true; otherwise Li receives false.
  /// </summary>
  internal void f(bool flush)
  {
   continuation = Li(context, flush && context.qT());
  }
  /// <summary>
  /// The finally block clears the continuation even if W throws, so any stored continuation is used
  /// at most once.
  /// </summary>
  internal frp220H.CPk m()
  {
   try {
    return W(context, continuation);
   }
   finally {
    continuation = null;
   }
  }
  internal bool H()
  {
   bool result = continuation != null;
   return result;
  }
  /// <summary>
  /// The hooks below are defaults: no start action, responses not marked, no follow-up messages
  /// (each batch holds one message), no continuation, and W passes its message through unchanged.
  /// </summary>
  protected internal virtual void TF(Cxb target)
  {
  }
  protected internal virtual bool AM(Cxb target, frp220H.CYP response)
  {
   bool result = false;
   return result;
  }
  protected internal virtual frp220H.CPk AZ(Cxb target, frp220H.CPk message)
  {
   frp220H.CPk next = null;
   return next;
  }
  protected internal virtual frp220H.CPk Li(Cxb target, bool flush)
  {
   frp220H.CPk next = null;
   return next;
  }
  protected internal virtual frp220H.CPk W(Cxb target, frp220H.CPk message)
  {
   frp220H.CPk next = message;
   return next;
  }
  protected internal virtual bool TY(Cxb target)
  {
   bool result = false;
   return result;
  }
  private frp220H.CPk continuation = null;
  /// <summary>
  /// Starts at 100 bytes, doubles past the needed size when too small, and is reused for later
  /// batches.
  /// </summary>
  private byte[] buffer = new byte[100];
  private TQO<frp220H.CPk> pending = new TQO<frp220H.CPk>();
  protected CxP()
  {
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Handshake exchange. It collects server parameters and backend keys, and chooses an
 /// authentication reply for each request the server makes.
 /// </summary>
 internal sealed class Cxw : frp220H.CxP<frp220H.COZ>
 {
  private int backendProcessId;
  private int backendSecretKey;
  private TQO<string[]> serverParameters;
  private bool isStartup;
  protected internal override frp220H.CPk To(frp220H.COZ session)
  {
   serverParameters = session.k();
   isStartup = session is frp220H.CST;
   frp220H.CPk first;
   // For a CST session the first message is CPP, so j returns right after sending it without
   // reading anything.
   if (!isStartup) {
    first = new frp220H.CPx();
   } else {
    first = new frp220H.CPP(((frp220H.CST)session).r(), ((frp220H.CST)session).C());
   }
   return first;
  }
  /// <summary>
  /// For an authentication request (Cwb.o) where t() is false, the first matching flag picks the
  /// reply. When p() is set, the session gets request.a() and the code falls through. When no flag
  /// matches and both B() and x() are false, it throws.
  /// </summary>
  protected internal override frp220H.CPk JR(frp220H.COZ session, frp220H.CPk message, frp220H.CYP response)
  {
   if (response.qG().U(frp220H.Cwb.o)) {
    if (!((frp220H.CYw)response).t()) {
     frp220H.CYw request = (frp220H.CYw)response;
     if (request.U()) {
      return new frp220H.CPb();
     }
     if (request.O()) {
      return new frp220H.CPw(request.a());
     }
     if (request.m()) {
      return new frp220H.CPO(request.a());
     }
     if (request.s()) {
      return new frp220H.CPY(request.a());
     }
     if (request.p()) {
      session.l(request.a());
     } else {
      if (request.C()) {
       return new frp220H.CPS(request.a());
      }
      if (!request.B()) {
       if (request.x()) {
        return new frp220H.CPH();
       }
       throw new System.Exception("Not supported authorization method");
      }
     }
    }
   } else if (response.qG().U(frp220H.Cwb.n)) {
    frp220H.CYO keyData = (frp220H.CYO)response;
    backendProcessId = keyData.k();
    backendSecretKey = keyData.m();
    session.r(backendProcessId);
    session.y(backendSecretKey);
   } else if (response.qG().U(frp220H.Cwb.F)) {
    frp220H.CYS status = (frp220H.CYS)response;
    string name = status.d();
    string value = status.B();
    // A parameter named timezone, as matched by kN.lF, is stored as servertimezone instead.
    if (frp220H.kN.lF(name, "timezone")) {
     name = "servertimezone";
    }
    serverParameters.Add(new string[2] { name, value });
   } else if (response.qG().U(frp220H.Cwb.w)) {
    return null;
   }
   // A non-startup session keeps reading by returning CPk.w; a startup session stops here. A Cwb.w
   // response always stops, via the return above.
   frp220H.CPk next = isStartup ? null : frp220H.CPk.w;
   return next;
  }
  public override string ToString()
  {
   string text = "Handshake";
   return text;
  }
  public Cxw()
  {
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// SSL negotiation: sends CPQ and reads one answer, since JR always returns null.
 /// </summary>
 internal sealed class CxY : frp220H.CxP<frp220H.COZ>
 {
  protected internal override frp220H.CPk JR(frp220H.COZ session, frp220H.CPk message, frp220H.CYP response)
  {
   if (response is frp220H.CYY) {
    // If the CYY answer reports false from j(), the connection is refused by throwing. Otherwise
    // Yf().H() and Yf().g() are called on the session's a().
    if (!((frp220H.CYY)response).j()) {
     throw new System.Exception("Server declined secure connection");
    }
    session.a().Yf().H();
    session.a().Yf().g();
   }
   return null;
  }
  protected internal override frp220H.CPk To(frp220H.COZ session)
  {
   // Calls d() on the channel before the first message is built.
   f().d();
   frp220H.CPk first = new frp220H.CPQ();
   return first;
  }
  public override string ToString()
  {
   string text = "Handshake with SSL";
   return text;
  }
  public CxY()
  {
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Terminate exchange. Its first message is CbC, so j sends it and returns without reading a
 /// response.
 /// </summary>
 internal sealed class CxO : frp220H.CxP<frp220H.CSv>
 {
  protected internal override frp220H.CPk JR(frp220H.CSv session, frp220H.CPk message, frp220H.CYP response)
  {
   frp220H.CPk next = null;
   return next;
  }
  protected internal override frp220H.CPk AZ(frp220H.CSv session, frp220H.CPk message)
  {
   frp220H.CPk next = null;
   return next;
  }
  protected internal override frp220H.CPk To(frp220H.CSv session)
  {
   frp220H.CPk first = new frp220H.CbC();
   return first;
  }
  public override string ToString()
  {
   string text = "Terminate session";
   return text;
  }
  public CxO()
  {
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Runs a query and feeds results into query.k(). After every 1000th row it can pause by storing a
 /// continuation, and a later To resumes from it.
 /// </summary>
 internal class CxH<Cxa> : frp220H.CxP<Cxa> where Cxa : frp220H.CSC
 {
  private int rowCount;
  private bool expectingDescription;
  private bool queryLogged;
  /// <summary>
  /// Default first message: a CPE carrying the query text from g().
  /// </summary>
  protected internal virtual frp220H.CPk TT(Cxa query)
  {
   frp220H.CPk first = new frp220H.CPE(((frp220H.CSC)query).g());
   return first;
  }
  /// <summary>
  /// Logs the query text only the first time on this instance; after that queryLogged stays true.
  /// </summary>
  protected internal override void TF(Cxa query)
  {
   string text = ((frp220H.CSC)query).g();
   if (!queryLogged) {
    frp220H.Cbf logger = query.a();
    logger.d("Query to send: {0}", 3, new object[] { text });
   }
   queryLogged = true;
  }
  /// <summary>
  /// A pending continuation is resumed through m() in place of sending the query again.
  /// </summary>
  protected internal override frp220H.CPk To(Cxa query)
  {
   frp220H.CPk first = H() ? m() : TT(query);
   return first;
  }
  protected internal override frp220H.CPk JR(Cxa query, frp220H.CPk message, frp220H.CYP response)
  {
   frp220H.CPk next;
   // While a continuation is pending, the exchange stops so it can be resumed later. Otherwise the
   // listed response kinds keep reading and any other kind ends it.
   if (H()) {
    next = null;
   } else {
    bool handled = response.qG().U(frp220H.Cwb.r) || response.qG().U(frp220H.Cwb.g) || response.qG().U(frp220H.Cwb.F) || response.qG().U(frp220H.Cwb.I) || response.qG().U(frp220H.Cwb.L) || response.qG().U(frp220H.Cwb.V) || response.qG().U(frp220H.Cwb.T) || response.qG().U(frp220H.Cwb.k) || response.qG().U(frp220H.Cwb.B);
    next = handled ? frp220H.CPk.w : null;
   }
   return next;
  }
  /// <summary>
  /// Returns true when the response was handled as an event of its own. Data rows, notices,
  /// descriptions and value arrays fall through to false.
  /// </summary>
  protected internal override bool AM(Cxa query, frp220H.CYP response)
  {
   if (response.qG().U(frp220H.Cwb.k)) {
    query.k().B(((frp220H.CYa)response).j(), (string)null, false);
    expectingDescription = true;
    return true;
   }
   if (response.qG().U(frp220H.Cwb.X)) {
    query.k().B("Suspended", (string)null, false);
    return true;
   }
   if (response.qG().U(frp220H.Cwb.T)) {
    frp220H.CYb error = (frp220H.CYb)response;
    string message = error.s();
    query.k().B((string)null, message, error.d());
    if (error.d()) {
     frp220H.CSQ.j(3, query.a(), message);
    }
    // Stays set for the rest of this instance, so the closing Cwb.w response then returns false.
    errorReceived = true;
    return false;
   }
   if (response.qG().U(frp220H.Cwb.w)) {
    expectingDescription = false;
    frp220H.Cbd status = ((frp220H.CYH)response).f();
    query.a().GC(status);
    return !errorReceived;
   }
   if (response.qG().U(frp220H.Cwb.I)) {
    // Rows are dropped when query.C() is false, when x() is set and this is past the first row, or
    // when W() is set and l() is false.
    if (!query.C()) {
     return false;
    }
    rowCount++;
    if (((frp220H.CSC)query).x() && rowCount > 1) {
     return false;
    }
    if (query.W() && !query.l()) {
     return false;
    }
    try {
     object[] row = ((frp220H.CYZ)response).B(query.Q(), query.k().eP(), query.k().U());
     query.k().E(row);
    }
    catch (System.Exception ex) {
     if (frp220H.CSQ.f) {
      frp220H.CSQ.j(6, query.a(), "Broken server packet" + Describe(response));
     }
     string message = ex.Message + "(broken server packet)";
     if (frp220H.CSQ.f) {
      string threadId = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();
      message = "[" + threadId + "]:" + message;
     }
     // A decode failure is rethrown as CSP with "(broken server packet)" appended, and with a
     // thread id prefix when CSQ.f is set.
     throw new frp220H.CSP(message);
    }
    // Row 1000 gives f(true): Li logs "Fetched 1000 rows (total 1000)", calls query.k().W() and
    // returns CPk.w as the continuation, so JR stops. Any other row gives f(false), which clears
    // the continuation to null.
    f(rowCount % 1000 == 0);
    return true;
   }
   if (response.qG().U(frp220H.Cwb.V)) {
    string[] notice = ((frp220H.CYU)response).j();
    GiQ text = new GiQ("(").Yu(notice[0]).Yu(") ").Yu(notice[1]);
    frp220H.CSQ.Q(4, query.a(), "Server notice {0}:", new object[] { text.ToString() });
   } else if (response.qG().U(frp220H.Cwb.r)) {
    TUd[] columns = ((frp220H.CYE)response).y();
    frp220H.CQl.RP description = frp220H.CQl.I((TrO[])columns, false);
    short[] formats = ((frp220H.CYE)response).U();
    // A description that follows a Cwb.k response first stores a continuation. It is consumed at
    // once through m() unless O(...) returns true and W() is false.
    if (expectingDescription) {
     expectingDescription = false;
     f(true);
     if (!(query.k().O(description, formats) && !query.W())) {
      m();
     }
    } else {
     query.k().E(description, formats);
    }
    // Resets the row counter, so the 1000-row checkpoints count from each description.
    rowCount = 0;
   } else if (response.qG().U(frp220H.Cwb.g)) {
    long[] values = ((frp220H.CYi)response).s();
    query.k().t(values);
   }
   return false;
  }
  private string Describe(frp220H.CYP response)
  {
   string text = "";
   return text;
  }
  protected internal override bool TY(Cxa query)
  {
   bool result = H();
   return result;
  }
  /// <summary>
  /// When flush is true, logs min(1000, rowCount) and the total, calls query.k().W() and returns
  /// CPk.w. When it is false, returns null.
  /// </summary>
  protected internal override frp220H.CPk Li(Cxa query, bool flush)
  {
   frp220H.CPk next;
   if (!flush) {
    next = null;
   } else {
    frp220H.Cbf logger = query.a();
    frp220H.CSQ.Q(4, logger, "Fetched {0} rows (total {1})", new object[] { 1000 > rowCount ? rowCount : 1000, rowCount });
    query.k().W();
    next = frp220H.CPk.w;
   }
   return next;
  }
  public override string ToString()
  {
   string text = "Run query";
   return text;
  }
  private bool errorReceived = false;
  public CxH()
  {
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Extended query. It adds bind, describe, execute and portal handling on top of CxH, and the
 /// follow-up messages depend on query.a().MN().
 /// </summary>
 internal class CxE : frp220H.CxH<frp220H.CSj>
 {
  private bool pendingBind;
  private bool reusePortal;
  private bool portalToClose;
  private string portalName;
  /// <summary>
  /// Reads and clears the flag, so a second call returns false.
  /// </summary>
  protected internal bool p()
  {
   bool value = reusePortal;
   reusePortal = false;
   return value;
  }
  protected internal override frp220H.CPk To(frp220H.CSj query)
  {
   // A portal needs closing when kN.YB is false for query.d(). The name is kept only when CSQ.f is
   // set, for ToString.
   portalToClose = !frp220H.kN.YB(query.d());
   if (frp220H.CSQ.f) {
    portalName = query.d();
   }
   frp220H.CPk first = base.To(query);
   return first;
  }
  /// <summary>
  /// Normally sends CPr with the text, a() and B(). Right after a suspension that left the portal
  /// reusable, it sends CPi for that portal instead, and p() clears the flag.
  /// </summary>
  protected internal override frp220H.CPk TT(frp220H.CSj query)
  {
   frp220H.CPk first;
   if (!p()) {
    first = new frp220H.CPr(query.g(), query.a(), query.B());
   } else {
    first = new frp220H.CPi(query.d());
   }
   return first;
  }
  protected internal override frp220H.CPk JR(frp220H.CSj query, frp220H.CPk message, frp220H.CYP response)
  {
   if (((frp220H.COi)query).a().MN()) {
    // When MN() is true, a Cwb.p response marks a bind as pending. The next Cwb.w then sends CPU
    // instead of ending.
    if (response.qG().U(frp220H.Cwb.p)) {
     pendingBind = true;
    } else if (response.qG().U(frp220H.Cwb.w) && pendingBind) {
     pendingBind = false;
     return new frp220H.CPU(query.d(), query.B(), query.a());
    }
   }
   frp220H.CPk next;
   // Closes the portal with CPZ(true, ...) at most once, and only when it is not being kept for
   // reuse.
   if (response.qG().U(frp220H.Cwb.w) && portalToClose && !reusePortal) {
    portalToClose = false;
    next = new frp220H.CPZ(true, query.d());
   } else {
    bool handled = response.qG().U(frp220H.Cwb.p) || response.qG().U(frp220H.Cwb.E) || response.qG().U(frp220H.Cwb.X) || response.qG().U(frp220H.Cwb.y);
    next = handled ? frp220H.CPk.w : base.JR(query, message, response);
   }
   return next;
  }
  /// <summary>
  /// Picks the message that follows each sent message. The same kinds map to different messages
  /// depending on MN(). Any CwP.X is followed by CPa, and anything else gets the base result.
  /// </summary>
  protected internal override frp220H.CPk AZ(frp220H.CSj query, frp220H.CPk message)
  {
   if (((frp220H.COi)query).a().MN()) {
    if (message.qG().U(frp220H.CwP.W)) {
     return new frp220H.CPl(false, query.B());
    }
    if (message.qG().U(frp220H.CwP.c)) {
     return new frp220H.CPa();
    }
    if (message.qG().U(frp220H.CwP.T)) {
     return new frp220H.CPi(query.d());
    }
    if (message.qG().U(frp220H.CwP.B)) {
     return new frp220H.CPa();
    }
   } else {
    if (message.qG().U(frp220H.CwP.W)) {
     return new frp220H.CPU(query.d(), query.B(), query.a());
    }
    if (message.qG().U(frp220H.CwP.T)) {
     return new frp220H.CPl(true, query.d());
    }
    if (message.qG().U(frp220H.CwP.c)) {
     return new frp220H.CPi(query.d());
    }
    if (message.qG().U(frp220H.CwP.B)) {
     return new frp220H.CPa();
    }
   }
   frp220H.CPk next;
   if (message.qG().U(frp220H.CwP.X)) {
    next = new frp220H.CPa();
   } else {
    next = base.AZ(query, message);
   }
   return next;
  }
  protected internal override bool AM(frp220H.CSj query, frp220H.CYP response)
  {
   if (response.qG().U(frp220H.Cwb.X)) {
    // The portal is kept for reuse when it has a name and query.a().YB() equals the default Cbd.
    // Returning true then skips the base code, which would record "Suspended".
    reusePortal = !frp220H.kN.YB(query.d()) && ((frp220H.COi)query).a().YB() == default(frp220H.Cbd);
    if (reusePortal) {
     return true;
    }
   }
   bool result = base.AM(query, response);
   return result;
  }
  /// <summary>
  /// This hides CxP.H rather than overriding it. Calls to H() inside CxP and CxH still test for a
  /// continuation, and only callers that see a CxE reach this method, which reads the flag without
  /// clearing it.
  /// </summary>
  public bool H()
  {
   bool value = reusePortal;
   return value;
  }
  public override string ToString()
  {
   string text = frp220H.kN.YB(portalName) ? "Run query (extended)" : "Run query (extended, portal '" + portalName + "')";
   return text;
  }
  public CxE()
  {
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Closes a statement by sending CPZ(false, B()). It keeps reading while Cwb.y responses arrive
 /// and stops on any other kind.
 /// </summary>
 internal sealed class Cxr : frp220H.CxP<frp220H.CSN>
 {
  protected internal override frp220H.CPk To(frp220H.CSN statement)
  {
   if (frp220H.CSQ.f) {
    frp220H.CSQ.j(6, statement.a(), "Closing statement: " + statement.B());
   }
   frp220H.CPk first = new frp220H.CPZ(false, statement.B());
   return first;
  }
  protected internal override frp220H.CPk JR(frp220H.CSN statement, frp220H.CPk message, frp220H.CYP response)
  {
   frp220H.CPk next;
   if (response.qG().U(frp220H.Cwb.y)) {
    next = frp220H.CPk.w;
   } else {
    next = null;
   }
   return next;
  }
  /// <summary>
  /// Follows a CwP.X message with CPa in the same batch.
  /// </summary>
  protected internal override frp220H.CPk AZ(frp220H.CSN statement, frp220H.CPk message)
  {
   frp220H.CPk next;
   if (message.qG().U(frp220H.CwP.X)) {
    next = new frp220H.CPa();
   } else {
    next = base.AZ(statement, message);
   }
   return next;
  }
  public override string ToString()
  {
   string text = "Close statement";
   return text;
  }
  public Cxr()
  {
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Prepare exchange. To always sends CPr and ignores any continuation, unlike CxH.To.
 /// </summary>
 internal sealed class CxU : frp220H.CxH<frp220H.CSj>
 {
  protected internal override frp220H.CPk To(frp220H.CSj query)
  {
   frp220H.CPk first = new frp220H.CPr(query.g(), query.a(), query.B());
   return first;
  }
  protected internal override frp220H.CPk JR(frp220H.CSj query, frp220H.CPk message, frp220H.CYP response)
  {
   frp220H.CPk next;
   if (response.qG().U(frp220H.Cwb.p)) {
    next = frp220H.CPk.w;
   } else {
    next = base.JR(query, message, response);
   }
   return next;
  }
  /// <summary>
  /// After CwP.W it adds CPl(false, B()) when query.C() or MN() is true, and CPa otherwise. After
  /// CwP.c it adds CPa.
  /// </summary>
  protected internal override frp220H.CPk AZ(frp220H.CSj query, frp220H.CPk message)
  {
   frp220H.CPk next;
   if (message.qG().U(frp220H.CwP.W)) {
    if (query.C() || ((frp220H.COi)query).a().MN()) {
     next = new frp220H.CPl(false, query.B());
    } else {
     next = new frp220H.CPa();
    }
   } else if (message.qG().U(frp220H.CwP.c)) {
    next = new frp220H.CPa();
   } else {
    next = base.AZ(query, message);
   }
   return next;
  }
  public override string ToString()
  {
   string text = "Prepare query";
   return text;
  }
  public CxU()
  {
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Same as CxE except that the first message is CPU, built from d(), B() and a(), instead of CPr.
 /// </summary>
 internal sealed class Cxl : frp220H.CxE
 {
  protected internal override frp220H.CPk TT(frp220H.CSj query)
  {
   frp220H.CPk first;
   if (!p()) {
    first = new frp220H.CPU(query.d(), query.B(), query.a());
   } else {
    first = new frp220H.CPi(query.d());
   }
   return first;
  }
  public override string ToString()
  {
   string text = "Bind and exec with parameters";
   return text;
  }
  public Cxl()
  {
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Copy-from exchange that streams data chunks from copy.r() as CbT messages.
 /// </summary>
 internal sealed class CxZ : frp220H.CxH<frp220H.CSM>
 {
  /// <summary>
  /// Set after the first CbG is added, so at most one CbG follows per instance.
  /// </summary>
  internal bool d;
  protected internal override frp220H.CPk AZ(frp220H.CSM copy, frp220H.CPk message)
  {
   frp220H.CPk next;
   if (message.qG().U(frp220H.CwP.H)) {
    next = null;
   } else if (!d && copy.k()) {
    d = true;
    next = new frp220H.CbG();
   } else {
    next = null;
   }
   return next;
  }
  protected internal override frp220H.CPk JR(frp220H.CSM copy, frp220H.CPk message, frp220H.CYP response)
  {
   // A Cwb.q or Cwb.L response with data available sends a CbT chunk. j then skips reading and
   // calls JR again with a fresh CYr. A null chunk falls back to the base handling.
   if (response.qG().U(frp220H.Cwb.q) || response.qG().U(frp220H.Cwb.L)) {
    byte[] data = copy.r();
    if (data != null) {
     return new frp220H.CbT(data);
    }
   }
   frp220H.CPk next = base.JR(copy, message, response);
   return next;
  }
  public override string ToString()
  {
   string text = "Run Copy From";
   return text;
  }
  public CxZ()
  {
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Factory hook: nn builds a CYT from the given count, rows, connection and source.
 /// </summary>
 internal sealed class CPv : frp220H.CQr
 {
  protected internal CPv(frp220H.CbS source) : base(source)
  {
  }
  protected internal override frp220H.Cxv ne(int count, TQO<TQO<object>> rows, Cbf connection, frp220H.CbS source)
  {
   frp220H.Cxv result = new frp220H.CYT(count, rows, connection, source);
   return result;
  }
 }
}
namespace frp220H
{
 internal class CPT
 {
  public void Q(string item)
  {
   queue.Enqueue(item);
  }
  public void I()
  {
   queue.Dequeue();
  }
  public string N()
  {
   string item = queue.Peek();
   return item;
  }
  public int d()
  {
   int count = queue.Count;
   return count;
  }
  private System.Collections.Generic.Queue<string> queue = new System.Collections.Generic.Queue<string>();
  public CPT()
  {
  }
 }
}
namespace frp220H
{
 internal sealed class CPf : frp220H.CQa<frp220H.CQZ>
 {
  private Tbw<Tba> columns;
  private Tbw<TOa> fields;
  protected internal CPf(frp220H.CbS source, Tbw<Tba> columnList, Tbw<TOa> fieldList) : base(source, columnList)
  {
   columns = columnList;
   fields = fieldList;
  }
  /// <summary>
  /// Builds a CYG using the column list given at construction.
  /// </summary>
  protected internal override frp220H.CQZ nn(int count, TQO<TQO<object>> rows, Cbf connection, frp220H.CbS source)
  {
   frp220H.CQZ result = new frp220H.CYG(count, columns, rows, connection, source);
   return result;
  }
  /// <summary>
  /// Builds one value per field, in field order. When field.I() is true the value comes from m;
  /// otherwise it is the constant's m(), or null when there is no constant. The list is then passed
  /// to I.
  /// </summary>
  protected internal override void Av(Tbj table, TUw context)
  {
   TQO<object> values = new TQO<object>();
   using (TbO<TOa> items = fields.t()) {
    while (items.MoveNext()) {
     TOa field = items.Current;
     object value;
     if (field.I()) {
      value = m(field, context);
     } else {
      frp220H.TOH constant = field.XG();
      value = constant == null ? null : constant.m();
     }
     values.Add(value);
    }
   }
   I(values);
  }
  protected internal override Tbw<Tba> Te(Tbj table)
  {
   Tbw<Tba> result = null;
   return result;
  }
 }
}
namespace frp220H
{
 /// <summary>
 /// Base of every message: qG gives its kind, Th names the encoding and Lu builds the payload. The
 /// static helpers read and write big-endian integers.
 /// </summary>
 internal abstract class CPd
 {
  private byte[] payload;
  private string encodingName;
  public abstract frp220H.Cwx qG();
  protected internal abstract string Th(frp220H.COi session);
  protected internal abstract byte[] Lu(byte[] data, frp220H.COi session);
  private string ResolveEncoding(frp220H.COi session)
  {
   string name = Th(session);
   return name;
  }
  public byte[] H()
  {
   byte[] value = payload;
   return value;
  }
  public string I()
  {
   string value = encodingName;
   return value;
  }
  /// <summary>
  /// The encoding is resolved before Lu runs, because Lu's string helpers read encodingName.
  /// </summary>
  public void p(byte[] data, frp220H.COi session)
  {
   encodingName = ResolveEncoding(session);
   payload = Lu(data, session);
  }
  /// <summary>
  /// Reads four bytes big-endian: 00 00 01 02 gives 258, and a high bit in the first byte gives a
  /// negative value.
  /// </summary>
  internal static int O(byte[] data, int offset)
  {
   int value = (data[offset] & 255) << 24 | (data[offset + 1] & 255) << 16 | (data[offset + 2] & 255) << 8 | data[offset + 3] & 255;
   return value;
  }
  /// <summary>
  /// Same four bytes as O but read as a long, so FF FF FF FF gives 4294967295 instead of -1.
  /// </summary>
  internal static long a(byte[] data, int offset)
  {
   long value = (long)(data[offset] & 255) << 24 | (long)(data[offset + 1] & 255) << 16 | (long)(data[offset + 2] & 255) << 8 | (long)(data[offset + 3] & 255);
   return value;
  }
  /// <summary>
  /// Appends the part and returns its length for running totals.
  /// </summary>
  protected internal static int E(TQO<byte[]> parts, byte[] part)
  {
   parts.Add(part);
   int length = part.Length;
   return length;
  }
  protected internal static int Q(TQO<byte[]> parts, byte[] part)
  {
   parts.V(0, part);
   int length = part.Length;
   return length;
  }
  /// <summary>
  /// The reorder makes the first three GUID fields big-endian: bytes 0 to 3 are reversed, then 4
  /// and 5 swap, then 6 and 7 swap. Guid.ToByteArray writes those fields little-endian, and the
  /// last eight bytes keep their order.
  /// </summary>
  protected internal static byte[] s(System.Guid value)
  {
   byte[] raw = value.ToByteArray();
   byte[] result = new byte[16]{raw[3], raw[2], raw[1], raw[0], raw[5], raw[4], raw[7], raw[6], 
   raw[8], raw[9], raw[10], raw[11], raw[12], raw[13], raw[14], raw[15]};
   return result;
  }
  /// <summary>
  /// Writes the long most significant byte first: 1 becomes 00 00 00 00 00 00 00 01.
  /// </summary>
  protected internal static byte[] x(long value)
  {
   byte[] result = new byte[8]{(byte)(value >> 56), (byte)(value >> 48), (byte)(value >> 40), (byte)(value >> 32), (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value};
   return result;
  }
  protected internal static byte[] N(int value)
  {
   byte[] result = new byte[4]{(byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value};
   return result;
  }
  protected internal static byte[] W(short value)
  {
   byte[] result = new byte[2]{(byte)(value >> 8), (byte)value};
   return result;
  }
  /// <summary>
  /// FF FE gives -2 after the cast to short.
  /// </summary>
  protected internal static short V(byte[] data, int offset)
  {
   int value = (data[offset] & 255) << 8 | data[offset + 1] & 255;
   short result = (short)value;
   return result;
  }
  internal static long r(byte[] data, int offset)
  {
   long value = (long)(data[offset] & 255) << 56 | (long)(data[offset + 1] & 255) << 48 | (long)(data[offset + 2] & 255) << 40 | (long)(data[offset + 3] & 255) << 32 | (long)(data[offset + 4] & 255) << 24 | (long)(data[offset + 5] & 255) << 16 | (long)(data[offset + 6] & 255) << 8 | (long)(data[offset + 7] & 255);
   return value;
  }
  /// <summary>
  /// Both string encoders need p to have set encodingName first.
  /// </summary>
  protected internal byte[] I(string text)
  {
   return System.Text.Encoding.GetEncoding(encodingName).GetBytes(text);
  }
  protected internal byte[] U(string text)
  {
   return System.Text.Encoding.GetEncoding(encodingName).GetBytes(text);
  }
  protected internal string g(byte[] data, int offset, int count)
  {
   string text = System.Text.Encoding.GetEncoding(encodingName).GetString(data, offset, count);
   return text;
  }
  /// <summary>
  /// Reverses a range in place: offset 2 and count 4 swap data[2] with data[5] and data[3] with
  /// data[4]. A count of 0 or 1 changes nothing.
  /// </summary>
  protected internal static void I(byte[] data, int offset, int count)
  {
   int low = offset;
   int high = offset + count - 1;
   while (high > low) {
    byte swap = data[high];
    data[high] = data[low];
    data[low] = swap;
    high--;
    low++;
   }
  }
  public override string ToString()
  {
   string text = qG().ToString();
   return text;
  }
  protected CPd()
  {
  }
  /// <summary>
  /// A single zero byte, appended by C as the string terminator.
  /// </summary>
  protected internal static byte[] d = new byte[1];
 }
}
namespace frp220H
{
 internal abstract class CPk : frp220H.CPd
 {
  /// <summary>
  /// Adds the body parts to the list and returns their total byte length.
  /// </summary>
  protected internal abstract int Ln(TQO<byte[]> parts, frp220H.COi session);
  protected internal override byte[] Lu(byte[] data, frp220H.COi session)
  {
   byte[] bytes = Serialize(session);
   return bytes;
  }
  /// <summary>
  /// A kind whose x(0) is true is written with no leading type byte.
  /// </summary>
  private bool HasTypeByte()
  {
   bool result = !qG().x(0);
   return result;
  }
  /// <summary>
  /// The length field counts its own 4 bytes and the body but not the type byte. If Ln returns 10,
  /// the length is 14, and the array has 15 bytes when a type byte is present.
  /// </summary>
  private byte[] Serialize(frp220H.COi session)
  {
   TQO<byte[]> parts = new TQO<byte[]>();
   int length = Ln(parts, session);
   length += 4;
   frp220H.CPd.Q(parts, frp220H.CPd.N(length));
   int position = 0;
   byte[] result;
   if (HasTypeByte()) {
    result = new byte[length + 1];
    result[0] = qG().j();
    position = 1;
   } else {
    result = new byte[length];
   }
   using (GlZ<byte[]> items = parts.U()) {
    while (items.MoveNext()) {
     byte[] part = items.Current;
     frp220H.Glx.B(part, 0, result, position, part.Length);
     position += part.Length;
    }
   }
   return result;
  }
  protected internal int V(TQO<byte[]> parts, string text)
  {
   int length = C(parts, text, true);
   return length;
  }
  /// <summary>
  /// Adds the encoded text only when kN.YB is false for it. A terminated call always adds the zero
  /// byte, so an empty text still takes 1 byte.
  /// </summary>
  protected internal int C(TQO<byte[]> parts, string text, bool terminate)
  {
   int length = 0;
   if (!frp220H.kN.YB(text)) {
    byte[] bytes = text == null ? frp220H.CPd.d : I(text);
    length += frp220H.CPd.E(parts, bytes);
   }
   if (terminate) {
    length += frp220H.CPd.E(parts, frp220H.CPd.d);
   }
   return length;
  }
  /// <summary>
  /// The encoding name comes from session.x(), and CPd.p resolves it before serializing.
  /// </summary>
  protected internal override string Th(frp220H.COi session)
  {
   string name = session.x();
   return name;
  }
  protected CPk()
  {
  }
  /// <summary>
  /// One shared instance that many JR overrides return to force another round in CxP.j.
  /// </summary>
  public static frp220H.CPk w = new frp220H.CPM();
 }
}
