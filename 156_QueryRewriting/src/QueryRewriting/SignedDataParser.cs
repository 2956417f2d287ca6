/*
 * Parses a three-part signed structure: a body read by position, a second element, and a
 * bit-string signature. Optional body elements are detected by tag. DigestAlgorithm receives a
 * normalised name string, while ContentType and EncryptionAlgorithm receive times.
 */
namespace QueryRewriting
{
	using global::System;
	using global::System.IO;
	using global::System.Security;
	using global::System.Security.Cryptography;
	using global::System.Runtime.InteropServices;
	internal sealed class SignedDataParser
	{
		public int Version;
		public string DigestAlgorithm;
		public string ContentType;
		public string EncryptionAlgorithm;
		public AlgorithmIdentifier Parameters = new AlgorithmIdentifier();
		public ObjectList2 CertificateData = new ObjectList2();
		public ObjectList2 CertificateOids = new ObjectList2();
		public byte[] Content;
		public byte[] Signature;
		public SignedDataParser()
		{
		}
		public void Parse(byte[] d)
		{
			Asn1Validator e = new Asn1Validator(d);
			e.Parse();
			Asn1Validator f = e.Child(0);
			f.Parse();
			this.Content = f.GetEncoded();
			int g = 0;
			// The version is optional; g advances only when the first element has tag 2, shifting
			// every later position by one.
			bool h = f.Child(g).GetTag() != 2;
			if (!h)
			{
				this.Version = f.Child(g++).ReadInt(0);
			}
			this.Parameters.Decode(new Asn1Parser(f.Child(g++).GetEncoded()));
			DerBuffer j = new DerBuffer();
			j.Decode(f.Child(g++).GetEncoded());
			this.DigestAlgorithm = KeyFormatter.NormalizeDistinguishedName(KeyFormatter.ToPemString(j));
			Asn1Time k = new Asn1Time();
			k.Decode(f.Child(g++).GetEncoded());
			this.ContentType = k.GetFullYearTime();
			// A second time is read only when tag 23 follows, and the item list only when tag 48
			// follows.
			h = g >= f.ChildCount() || !(f.Child(g).GetTag() == 23);
			if (!h)
			{
				Asn1Time l = new Asn1Time();
				l.Decode(f.Child(g++).GetEncoded());
				this.EncryptionAlgorithm = l.GetFullYearTime();
			}
			h = g >= f.ChildCount() || !(f.Child(g).GetTag() == 48);
			if (!h)
			{
				Asn1Validator m = f.Child(g++);
				m.Parse();
				// Each item adds the content of its first element to CertificateData and a time
				// string from its second to CertificateOids, keeping both lists index-aligned.
				for (int o = 0; o < m.ChildCount(); o++)
				{
					Asn1Validator p = m.Child(o);
					p.Parse();
					byte[] q = p.Child(0).GetContent(0);
					this.CertificateData.Add(q);
					Asn1Time r = new Asn1Time(StringHelper2.ToAsciiString(p.Child(1).GetContent(0)));
					string u = r.GetFullYearTime();
					this.CertificateOids.Add(u);
					h = p.ChildCount() <= 2;
					if (!h)
					{
						byte[] s = p.Child(2).GetContent(0);
					}
				}
			}
			h = g >= f.ChildCount() || !(f.Child(g).GetTag() == 160);
			if (!h)
			{
				byte[] x = f.Child(g++).GetContent(0);
			}
			byte[] z = e.Child(1).GetContent(0);
			this.Signature = e.Child(2).GetBitString();
		}
	}
}
