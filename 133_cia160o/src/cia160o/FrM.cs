/*
 * Writes an Atom feed to a response stream in pieces. Whichever of lU, la or ob runs first writes
 * the feed start tag with its namespaces, and the started flag makes that happen exactly once.
 * Each item is then serialized and flushed at once, and ob closes the feed. Namespace declarations
 * are collected in one prefix map so each prefix is declared only once, and oJ must run before the
 * header is written for its operation info to appear in it.
 */
using System;
namespace cia160o {
using rsb = global::cia160o;
internal sealed class FrM : Fre, Frt {
 /// <summary>
 /// Text waiting to be written; Flush replaces it with a fresh buffer after each write, so nothing
 /// is sent twice.
 /// </summary>
 private FOq output = new FOq();

 private bool started = false;

 /// <summary>
 /// Feed-level item fetched lazily from the context and shared by WriteHeader, la and oJ; it
 /// supplies extra namespaces and is written as the feed's own metadata.
 /// </summary>
 private FcG headerItem = null;

 public Fri D = null;

 public bool F = true;

 private FFc namespaceParser = new FFc();

 /// <summary>
 /// Maps each prefix to the full xmlns declaration text already written, so a prefix seen again on
 /// a later item is skipped.
 /// </summary>
 private FhM namespaces = new FhM();

 /// <summary>
 /// Set by oJ and read only while the header is written; setting it after the header has gone out
 /// has no effect.
 /// </summary>
 private Fer operationInfo = null;

 public FrM() {
 }

 private void WriteHeader(Fee context, FcG item) {
   started = true;
   output.Gp("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
   output.Gp("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
   output.Gp("");
   output.Gp("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
   namespaces.O("rsb", "xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\"");
   output.Gp("xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\" ");
   namespaces.O("x", "xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
   namespaces.O("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
   if (context != null && headerItem == null) {
     headerItem = context.s();
   }

   if (headerItem != null) {
   	  headerItem.bW("rss:generator", FFr.C("MelmeTro - http://www.melmetro.com"));
   	  FhM declared = headerItem.oo();
 	  Fhq prefixes = FFr.qP(declared);
     // Declarations owned by the header item are written into the still-open feed start tag,
     // skipping prefixes already in the map.
     while (prefixes.ot()) {
     	string prefix = (String)prefixes.oI();
     	string uri = (String)declared.f(prefix);
     	namespaceParser.e(prefix, uri);
     	if (namespaces.f(prefix) == null) {
     		namespaces.O(prefix, namespaceParser.l);
     		output.Gp(" " + namespaceParser.l);
     	}
     }
 
     AddNamespaces(headerItem);
   }

   if (item != null) {
     AddNamespaces(item);
   }

   // Every xmlns attribute must be written before this closes the start tag, which is why both
   // AddNamespaces calls come first.
   output.Gp(">");
   if (operationInfo != null) {
     output.Gp(operationInfo.n());
   }

   if (headerItem != null) {
     FUy writer = new FUy(namespaces, true, headerItem);
     writer.l = true;
     writer.H = false;
     output.Gp(writer.C());
   } else {
     output.Gp("<generator uri=\"http://www.melmetro.com\" version=\"v2\">" +
 FFr.C("MelmeTro - http://www.melmetro.com") + "</generator>");
   }
 }

 /// <summary>
 /// Declares each new prefix found in the item's names, except rss. It uses the URI the item
 /// resolves for that prefix or, when it resolves none, the same anonymous namespace URI that x is
 /// bound to. For example, a name geo:lat whose prefix the item cannot resolve yields a declaration
 /// of geo on that anonymous URI.
 /// </summary>
 private void AddNamespaces(FcG item) {
   FhO names = item.bt(null, false);
   int index = 0;
   int count = names.K();
   while (index < count) {
     string name = (string)names.A(index);
     int colon;
     if ((colon = name.IndexOf(':')) != -1) {
       string prefix = FOv.j(name, 0, colon);
       if (!prefix.Equals("rss") && namespaces.f(prefix) == null) {
         string uri = item.oy(prefix);
         if (uri != null) {
           namespaceParser.e(prefix, uri);
           namespaces.O(prefix, namespaceParser.l);
           output.Gp(" " + namespaceParser.l);
         } else {
           namespaces.O(prefix, "xmlns:" + prefix + "=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
           output.Gp(" xmlns:" + prefix + "=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
         }
       }
     } else {
       if (namespaces.f("x") == null) {
         namespaces.O("x", "xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
         output.Gp(" xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
       }
     }

     index++;
   }
 }

  /// <summary>
  /// Writes the header first if nothing has gone out yet, then flushes so each item reaches the
  /// stream as soon as it is serialized.
  /// </summary>
  public void lU(Fee context, FcG item) {
    bool done = started;
    if (!done) {
    this.WriteHeader(context, item);
    started = true;
    }

    FUy writer = new FUy(namespaces, false, item);
    writer.l = true;
    output.Gp(writer.C());
    Flush(context);
 }

  /// <summary>
  /// With no prior item or error, the header is written first, so even an empty run yields a feed
  /// start tag followed by its end tag.
  /// </summary>
  public void ob(Fee context) {
    bool done = started;
    if (!done) {
    this.WriteHeader(context, null);
    started = true;
    }

    this.output.Gp("</feed>\n");
    this.Flush(context);
 }

 /// <summary>
 /// Sends the buffered text to D when set, otherwise to the context's stream. With neither, the
 /// text is dropped, because the buffer is reset either way, and any failure is rethrown as an Fcv
 /// with the underlying error text appended.
 /// </summary>
 private void Flush(Fee context) {
   try {
     byte[] data = null;
     Fri stream = D;
     data = FXr.r(output.ToString());
     if (stream == null && context.k != null) {
       stream = context.k;
     }

     if (stream != null) {
       stream.oH(data);
       stream.cX();
     }

     this.output = new FOq();
   } catch (Exception error) {
     throw new Fcv("rsb:atom_repsonse", "Unable to write an ATOM feed to the response stream." +
 "The write failed because of the following error." + FXt.L(error));
   }
 }


 /// <summary>
 /// If the header has not gone out, the header item first gets an error title and description so
 /// the feed metadata reflects the failure; the ecode and emessage elements then follow.
 /// </summary>
 public void la(Fee context, Fcv error) {
   string message = "";
   message += error.A();
   bool done = started;
   if (!done) {
     if (context != null && headerItem == null) {
       headerItem = context.s();
     }

     if (headerItem != null) {
       headerItem.bS("rss:title", "Error code: " + error.A());
       headerItem.bS("rss:description", "Error : " + error.A());
     }

     this.WriteHeader(context, null);
     started = true;
   }

   output.Gp("<rsb:ecode>" + FFr.C(error.M()) + "</rsb:ecode>");
   output.Gp("<rsb:emessage>" + FFr.C(message) + "</rsb:emessage>");
   Flush(context);
 }

 /// <summary>
 /// If the context's bje.k holds entries, the operation info comes from the call returned by L().
 /// Otherwise the header item's _opname value is looked up in bje.p, and a missing name or no match
 /// leaves operationInfo null.
 /// </summary>
 public void oJ(Fee context) {
   if (headerItem == null) {
     headerItem = context.s();
   }

   if (context.bje.k.i() > 0) {
     Fcr call = (Fcr)context.bje.k.L();
     if (call != null) {
       operationInfo = call.V();
     }
   } else {
     string operationName = headerItem.bI("_opname", false);
     if (operationName != null) {
       operationInfo = (Fer)context.bje.p.f(operationName);
     }
   }
 }
}}
