/*
 * Holds nine text values, each in its own TextBuffer, plus an integer auth mechanism. Each getter
 * returns what L gives back from its buffer, and each setter passes its value to k. ResetAll and
 * Clone act on all ten fields together, so a new field needs adding to both.
 */
using System;
using System.Windows.Forms;
using System.Net.Security;
namespace QueryRewriting {
  internal sealed class AuthSettings: ICloneable {
    /// <summary>
    /// Calls v on every buffer and puts authMechanism back to 0, the value an unset int field
    /// starts with.
    /// </summary>
    public void ResetAll() { first.v(); second.v(); third.v(); fourth.v(); authMechanism = 0; fifth.v(); sixth.v(); seventh.v(); eighth.v(); ninth.v(); }

    public string GetFirstValue() { string value = first.L(); return value; }
    public void SetFirstValue(string value) { first.k(value); }

    public string GetSecondValue() { string value = second.L(); return value; }
    public void SetSecondValue(string value) { second.k(value); }

    public string GetThirdValue() { string value = third.L(); return value; }
    public void SetThirdValue(string value) { third.k(value); }

    public string GetFourthValue() { string value = fourth.L(); return value; }
    public void SetFourthValue(string value) { fourth.k(value); }

    public int GetAuthMechanism() { int value = authMechanism; return value; }
    /// <summary>
    /// Only 0 through 5 inclusive pass; for example 6 or -1 throws As4Exception with code 202
    /// before the assignment, so the old value stays.
    /// </summary>
    public void SetAuthMechanism(int value) { bool valid = (value >= 0 && value <= 5); if (!(valid)) throw new As4Exception(202, "Invalid AuthMechanism, must be 0, 1, 2, 3, 4, or 5."); authMechanism = value; }

    public string GetFifthValue() { string value = fifth.L(); return value; }
    public void SetFifthValue(string value) { fifth.k(value); }

    public string GetSixthValue() { string value = sixth.L(); return value; }
    public void SetSixthValue(string value) { sixth.k(value); }

    public string GetSeventhValue() { string value = seventh.L(); return value; }
    public void SetSeventhValue(string value) { seventh.k(value); }

    public string GetEighthValue() { string value = eighth.L(); return value; }
    public void SetEighthValue(string value) { eighth.k(value); }

    public string GetNinthValue() { string value = ninth.L(); return value; }
    public void SetNinthValue(string value) { ninth.k(value); }

    /// <summary>
    /// MemberwiseClone copies references only, so each of the nine TextBuffer objects is then
    /// replaced in the copy by a new buffer holding the same text. A k call made through either
    /// one acts only on its own buffer, and authMechanism is held separately by each.
    /// </summary>
    public object Clone() {
      // MemberwiseClone already gives the copy its own authMechanism value; only the buffer
      // references still point at this object's buffers.
      AuthSettings value = (AuthSettings)MemberwiseClone();
      value.first = CopyBuffer(first); value.second = CopyBuffer(second); value.third = CopyBuffer(third);
      value.fourth = CopyBuffer(fourth); value.fifth = CopyBuffer(fifth); value.sixth = CopyBuffer(sixth);
      value.seventh = CopyBuffer(seventh); value.eighth = CopyBuffer(eighth); value.ninth = CopyBuffer(ninth);
      return value;
    }

    /// <summary>
    /// Builds a fresh TextBuffer and hands it the source's L result through k, the same path the
    /// setters use.
    /// </summary>
    private static TextBuffer CopyBuffer(TextBuffer source) {
      TextBuffer copy = new TextBuffer();
      copy.k(source.L());
      return copy;
    }

    /// <summary>
    /// Each field gets its own buffer at construction, so the accessors, ResetAll and Clone never
    /// share one buffer between two fields.
    /// </summary>
    TextBuffer first = new TextBuffer(), second = new TextBuffer(), third = new TextBuffer(), fourth = new TextBuffer();
    int authMechanism;
    TextBuffer fifth = new TextBuffer(), sixth = new TextBuffer(), seventh = new TextBuffer();
    TextBuffer eighth = new TextBuffer(), ninth = new TextBuffer();
  }
}
