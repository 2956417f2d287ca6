/*
 * Maps a sequence holding a nested sequence of digest algorithm identifiers, optionally followed
 * by a nested sequence of distinguished names.
 */
namespace QueryRewriting { 
using QueryRewriting;

internal sealed class EntryCollection {
public void Read(AsnParser a)
{ a.BeginSequence();
a.BeginSequence();
// Reads identifiers until the inner sequence has no more children, so an empty inner sequence
// leaves Entries empty.
while(a.HasMoreChildren())
{ DigestAlgorithmIdentifier _t = new DigestAlgorithmIdentifier();_t.ReadDigestAlgorithmIdentifier(a);
this.Entries.Add(_t); }
a.EndSequence();
// Extras stays null when nothing follows the identifiers; Write checks that null to decide whether
// to emit the second sequence.
bool __b = !a.HasMoreChildren();
if(!__b)
{ this.Extras=new System.Collections.Generic.List<DistinguishedName2>();
a.BeginSequence();
DistinguishedName2.ReadDistinguishedNames(a,this.Extras);
a.EndSequence(); }
a.EndSequence();
}
public void Write(AsnBuilder a)
{ a.BeginSequence();a.BeginSequence();
for(int _i = 0;_i<this.Entries.Count;_i++)
{ DigestAlgorithmIdentifier _t = this.Entries[_i];
_t.WriteDigestAlgorithmIdentifier(a); }
a.EndSequence();
// A non-null but empty Extras still writes an empty sequence, so null and empty stay distinct.
bool __b = this.Extras!=null;
if(__b)
{ a.BeginSequence();DistinguishedName2.WriteDistinguishedNames(this.Extras,a);a.EndSequence(); }
a.EndSequence();
}
public System.Collections.Generic.List<DigestAlgorithmIdentifier> Entries=new System.Collections.Generic.List<DigestAlgorithmIdentifier>();
public System.Collections.Generic.List<DistinguishedName2> Extras=null;
}
}
