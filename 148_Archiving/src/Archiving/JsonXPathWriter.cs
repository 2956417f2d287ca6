/*
 * Extends BlobClientCore with JSON output and path-based reading on two JsonWebKey helpers. The
 * typed Write helpers send fields to primaryWriter. The Get, Read, Append, Matches and TryRead
 * members, and WriteBufferContent, work on secondaryWriter. ResolveXPathValue answers X-prefixed
 * configuration names from secondaryWriter and hands any other name to the base class. Both
 * helpers receive the same three configuration calls at construction and again in ResetWriter.
 */
using System;

namespace Archiving {
internal abstract class JsonXPathWriter : BlobClientCore {
   protected internal JsonWebKey primaryWriter;
   protected internal JsonWebKey secondaryWriter;
   /// <summary>
   /// Scratch buffer shared by IsJsonContent, ReadInteger and ReadLong; each overwrites it first,
   /// so its contents matter only within one call.
   /// </summary>
   private TextBuffer  m_text = new TextBuffer();

   public JsonXPathWriter(Object sys, Object tools) : base(sys,tools) {
      primaryWriter = new JsonWebKey(sys,tools);
      secondaryWriter  = new JsonWebKey(sys,tools);
      InitializeWriters();
   }
   private void InitializeWriters()
   {
      ConfigureWriter();
      ConfigureSecondaryWriter();
      m_text.D();
   }
   public ObjectList GetItems() {
      ObjectList v = secondaryWriter.q();
      return v;
   }
   public int GetItemCount() {
      int v = secondaryWriter.t();
      return v;
   }
   public string GetCurrentName() {
      string v = secondaryWriter.P();
      return v;
   }
   public string GetParentName() {
      string v = secondaryWriter.xM();
      return v;
   }
   public string GetContextValue() {
      string v = secondaryWriter.xn();
      return v;
   }
   public void AppendRaw(string v) {
      secondaryWriter.dkg(v);
   }
   public string GetFirstName() {
      string v = secondaryWriter.xV();
      return v;
   }
   public string GetCurrentText() {
      string v = secondaryWriter.xf();
      return v;
   }
   public override void ResetWriter() {
      base.ResetWriter();
      InitializeWriters();
   }
   /// <summary>
   /// Each recognized name is answered only when tz.dlz() returns true; otherwise the result stays
   /// empty. XPath is the exception: it then passes tz.dSd() to AppendRaw and still returns empty.
   /// </summary>
   protected internal override string ResolveXPathValue(ConfigItem tz)
   {
      String v = "";
      if (tz.dCh("XChildCount"))
      {
         if (tz.dlz())
         {
            v = "" + GetItemCount();
         }
      }
      else if (tz.dCh("XChildName"))
      {
         if (tz.dlz())
         {
            // An index outside 0 to GetItemCount()-1 yields an empty string instead of an
            // exception; with 3 items, positions 0 to 2 read a node while 3 or -1 give "".
            int pos = tz.dlp();
            if (pos >= 0 && pos < GetItemCount())
            {
               v = ((MetadataNode)GetItems()[pos]).dWk();
            }
         }
      }
      else if (tz.dCh("XChildXText"))
      {
         if (tz.dlz())
         {
            int pos = tz.dlp();
            if (pos >= 0 && pos < GetItemCount())
            {
               v = ((MetadataNode)GetItems()[pos]).dWJ();
            }
         }
      }
      else if (tz.dCh("XElement"))
      {
         if (tz.dlz())
         {
            v = GetCurrentName();
         }
      }
      else if (tz.dCh("XParent"))
      {
         if (tz.dlz())
         {
            v = GetParentName();
         }
      }
      else if (tz.dCh("XPath"))
      {
         if (tz.dlz()) {
            v = GetContextValue();
         }
         else
         {
            AppendRaw(tz.dSd());
         }
      }
      else if (tz.dCh("XSubTree"))
      {
         if (tz.dlz())
         {
            v = GetFirstName();
         }
      }
      else if (tz.dCh("XText"))
      {
         if (tz.dlz())
         {
            v = GetCurrentText();
         }
      }
      else
      {
         v = base.ResolveXPathValue(tz);
      }
      return v;
   }
   protected internal bool IsJsonContent()
   {
      m_text.dRo(bk());
      bool v = m_text.dTQ("application/json");
      return v;
   }
   protected internal override void WriteBufferContent(TextBuffer rs)
   {
      // Configuration runs before the j() check, so even when rs.j() returns 0 secondaryWriter is
      // left reconfigured with nothing passed to dhF.
      ConfigureSecondaryWriter();
      if (rs.j() == 0)
      {}
      else
      {
         secondaryWriter.dhF(rs.y());
         secondaryWriter.xt();
         secondaryWriter.dkg("/json");
      }
   } // WriteBufferContent().
   internal void ConfigureWriter() {
      primaryWriter.xq();
      primaryWriter.dha(true);
      primaryWriter.dkk(3);
   }
   internal void WriteNamedArray(String path, StringList vx, int nameCase)
   {
      // The path goes through dkl only when non-null with b(path) positive. BM and Bn are called
      // either way, so an empty vx still yields that bare pair.
      if (path != null && b(path)>0)
      {
         primaryWriter.dkl(path);
      }
      primaryWriter.BM();
      int pos = 0;
      while (pos < vx.r())
      {
         primaryWriter.e(vx.dCh(pos), nameCase);
         ++pos;
      }
      primaryWriter.Bn();
   }
   internal void WriteOptionalArray(String path, StringList vx, int nameCase)
   {
      // Unlike WriteNamedArray, this writes nothing unless the path passes the same check and vx
      // is non-null with vx.r() not 0.
      if (path != null && b(path)>0 && vx != null && vx.r()!=0)
      {
         WriteNamedArray(path,vx,nameCase);
      }
   }
   internal void WriteString(String name, String text)
   {
      primaryWriter.y(name, text, 2);
   }
   internal void WriteOptionalString(String name, String text, int nameCase)
   {
      if (name != null && b(name)>0 && text != null && b(text)>0)
      {
         primaryWriter.y(name, text, nameCase);
      }
   }
   internal void WriteBoolean(String name, bool val) {
      // Each typed helper converts its value to text and passes its own fixed third argument to y:
      // booleans as "true" or "false", numbers in decimal, null as "".
      primaryWriter.y(name, val ? "true" : "false", 4);
   }
   internal void WriteInteger(String name, int val) {
      primaryWriter.y(name, "" + val, 3);
   }
   internal void WriteLong(String name, long val) {
      primaryWriter.y(name, "" + val, 3);
   }
   internal void WriteNull(String name) {
      primaryWriter.y(name, "", 5);
   }
   internal void WriteOptionalStringFiltered
      (String name, String val, int nameCase, StringList which)
   {
      // When which.r() is 0 the field is written. When it is positive, the field is written only
      // if which.dCB(name) is not negative. When it is negative, the field is skipped.
      if (which.r()!=0 && (which.r()<=0 || which.dCB(name)<0))
      {}
      else
      {
         WriteOptionalString(name,val,nameCase);
      }
   }
   internal void WriteBooleanFiltered
       (String name, bool val, StringList which)
   {
      if (which.r()!=0 && (which.r()<=0 || which.dCB(name)<0))
      {}
      else
      {
         WriteBoolean(name, val);
      }
   }
   internal void ConfigureSecondaryWriter()
   {
      secondaryWriter.xq();
      secondaryWriter.dha(true);
      secondaryWriter.dkk(3);
   }
   internal void AddItemTexts(StringList tx)
   {
      tx.y();
      // The value from xH is handed back through dkR in the finally block, even if a cast to
      // MetadataNode throws partway.
      bool saved = secondaryWriter.xH();
      try
      {
         ObjectList cx = GetItems();
         int count = GetItemCount();
         int pos = 0;
         while (pos < count)
         {
            tx.dCR(((MetadataNode)cx[pos]).dWJ());
            ++pos;
         }
      }
      finally
      {
         secondaryWriter.dkR(saved);
      }
   } // AddItemTexts().
   internal bool IsTrueLiteral() {
      bool v = BF("true",GetCurrentText())==0;
      return v;
   }
   internal int ReadInteger() {
      m_text.dRo(GetCurrentText());
      int v = m_text.f();
      return v;
   }
   internal long ReadLong() {
      m_text.dRo(GetCurrentText());
      long v = m_text.O();
      return v;
   }
   internal bool IsNullLiteral() {
      bool v = BF("null", GetCurrentText())==0;
      return v;
   }
   internal void AppendText(String lastName, String lastPath) {
      // No separator is inserted, so callers supply it; "a" and "/b" give "a/b".
      AppendRaw(lastName + lastPath);
   }
   internal void AppendIndexed(String lastName, int pos) {
      AppendIndexedPath(lastName, pos, "");
   }
   internal void AppendIndexedPath(String lastName, int pos, String lastPath) {
      // For "items", 2 and "/name" this appends "items/[2]/name"; AppendIndexed passes "", giving
      // "items/[2]".
      AppendRaw(lastName + "/[" + pos + "]" + lastPath);
   }
   internal bool TestPresence(String path) {
      bool v = secondaryWriter.dkE(path);
      return v;
   }
   internal bool TryReadText(String name, TextBuffer rs) {
      bool v = TryReadTextOrNonNull(name,false,rs);
      return v;
   }
   internal bool TryReadTextOrNonNull(String name, bool force, TextBuffer rs) {
      // Saved so it can go back through dkg after reading; the branch where MatchesPath fails
      // returns without passing it back.
      String lastCursor = secondaryWriter.xn();
      bool v;
      if ( !MatchesPath(name)) {
         v = false;
      } else if (force && IsNullLiteral()) {
         secondaryWriter.dkg(lastCursor);
         v = false;
      } else {
         rs.dRo(secondaryWriter.xf());
         secondaryWriter.dkg(lastCursor);
         v = true;
      }
      return v;
   }
   internal bool MatchesPath(String name)
   {
      bool v = secondaryWriter.dku(name);
      return v;
   }
   internal bool MatchesCombinedPath(String prefix, String name)
   {
      bool v = MatchesPath(prefix+name);
      return v;
   }
} // JsonXPathWriter.

} // namespace Archiving
