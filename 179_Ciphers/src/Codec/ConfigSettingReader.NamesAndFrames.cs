/*
 * Resolves prefixed names such as "p:n" against a stack of frames of NameValuePair bindings,
 * caching each result as a ProviderNames in Entries. ParseEntry splits the text, ResolveValue
 * looks the prefix up through LookupStackEntry, and RegisterEntry stores the outcome. ResetStack,
 * AddToCurrentFrame and ClearStack push, fill and pop frames, so lookups see only bindings still
 * on the stack.
 */
using System;
using System.Collections;

using MelmeTro.core;

namespace Codec {
internal sealed partial class ConfigSettingReader : SettingHandler {
private string ResolveValue(string b) {
System.Exception e = null;
bool i;
NameValuePair c;
object h;
if (b == null)
i = false;else 
i = Block120.GetLength(b, 625, 610) != 0;

// Null or zero-length input skips the stack and yields a decoded default; a missing binding throws
// unless GetFirstOption allows reporting it and falling back.
if (!i) {
h = StringResolver.Decode(6, typeof(EqualityChecker), 2007796686, b);
} else {
c = LookupStackEntry(b);
if (c as NameValuePair != null)
return (string)c.GetName();

e = new DecodeException(203, BlockTransformer.DecodeString(208581080, null, 16, 6));
if (!GetFirstOption())
throw e;

ReportError((DecodeException)e);
h = StringResolver.Decode(7, typeof(Hash224BlockVariant), 2007796687, b);
}

return (string)h;
}

private ProviderNames FindEntry(string b) {
return Entries[b]as ProviderNames;
}

/// <summary>
/// Entries is keyed by b joined with h when h is non-empty; the plain b key is also set then, so
/// FindEntry(b) finds the newest resolution.
/// </summary>
internal ProviderNames RegisterEntry(string b, string c, string e, string h) {
bool x;
object i;
object s;
i = b;
if (h == null)
x = true;else 
x = Block120.GetLength(h, 625, 610) <= 0;

if (!x)
i = CodecProcessor.ConcatText<string, string, string>((string)i, ErrorFormatter.GetText(12, 1143085563, null, 2), h, 690, 652);
s = Entries[(string)i];
x = (ProviderNames)s == null;

// An existing entry under the key is returned unchanged.
if (x) {
Entries[(string)i] = (ProviderNames)(s = new ProviderNames(c, e, h, b));
if (h == null)
x = true;else 
x = Block120.GetLength(h, 926, 909) <= 0;

if (!x)
Entries[b] = (ProviderNames)s;
}

return (ProviderNames)s;
}

private void ClearStack() {
bool f = Frames.Size() > 0;
if (f)
Frames.SetSize(Frames.Size() - 1);
}

private void ResetStack() {
// Pushes a null frame; AddToCurrentFrame creates its list on first use.
SignatureRequest.AddItem<System.Collections.ArrayList, object>(Frames, null, 416, 'Ǹ');
}

/// <summary>
/// Needs at least one frame, otherwise the index is -1.
/// </summary>
private void AddToCurrentFrame(NameValuePair b) {
int c = Frames.Size() - 1;
System.Collections.ArrayList e = (MelmeTro.core.j2cs.JavaVector)Frames.Get(c);
if (e as MelmeTro.core.j2cs.JavaVector == null) {
e = new MelmeTro.core.j2cs.JavaVector();
Frames.SetElementAt(e as MelmeTro.core.j2cs.JavaVector, c);
}

SignatureRequest.AddItem<System.Collections.ArrayList, object>(e as MelmeTro.core.j2cs.JavaVector, b, 572, 'ɤ');
}

private NameValuePair LookupStackEntry(string b) {
bool @as;
if (b != null)
@as = false;else 
@as = true;

b = @as ? StringResolver.Decode(7, typeof(CachedKeyHolder), 2007796687, b) : b;
int c = Frames.Size() - 1;
// Walks frames from the top down, so an inner binding hides an outer one with the same value; null
// frames are skipped.
while (c >= 0) {
MelmeTro.core.j2cs.JavaVector e = (MelmeTro.core.j2cs.JavaVector)Frames.Get(c);
if (e == null) {
c--;
continue;
}

for (int h = 0; h < e.Size(); h++) {
object i = (NameValuePair)e.Get(h);
if (!EqualityChecker.AreEqual(b, ((NameValuePair)i).GetValue(), 185, 193))
continue;

return i as NameValuePair;
}

c--;
}

return null;
}

private ProviderNames ParseEntry(string b) {
object c = FindEntry(b);
bool @as = c as ProviderNames == null;
if (@as) {
string h = b;
string p = StringResolver.Decode(1, typeof(ControlHelper), 2007796681, b);
int s = ExtendedMainForm.IndexOfChar(b, ':', 207, 236);
// Only a colon after the first character splits: "a:b" gives p "a", h "b", while ":b" keeps the
// default p and h ":b".
if (s > 0) {
p = MelmeTro.core.j2cs.Converter.GetSubstring(b, 0, s);
h = MelmeTro.core.j2cs.Converter.GetSubstring(b, s + 1);
}

string i = ResolveValue(p);
return RegisterEntry(b, p, h, i);
}

object e = ResolveValue(((ProviderNames)c).Title);
// A cached entry is returned as is when the resolved value differs from its Key; otherwise it goes
// back through RegisterEntry.
@as = !ResourceSection.TextEquals((string)(e as string), ((ProviderNames)c).Key, 794, 789);
if (@as)
return (c as ProviderNames);else 
return RegisterEntry(b, (((ProviderNames)c).Title), (((ProviderNames)c).Name), (string)(e));
}

protected internal void AppendChar(char b) {
if (LineBuffer != null)
LineBuffer.Append(b);

if (textBuffer != null)
textBuffer.Append(b);

// ColumnCount rises only on a newline, LineCount on every character, before ProcessCharacter runs.
if (b == '\n')
ColumnCount++;

LineCount++;
ProcessCharacter(b);
}
}
}
