/*
 * Reads and writes an algorithm identifier: an OID string plus optional parameters, kept both as
 * raw bytes in Parameters and, for some OIDs, as a parsed object in ParameterObject. Decoding
 * reads the OID and then either a NULL or an octet-string payload. For the OIDs listed, that
 * payload is re-parsed into MessageHeader, PbeKeyInfo, EncodedBlob or KeyBundle. Encoding rebuilds
 * Parameters from ParameterObject for three of those OIDs before writing, so changes made to the
 * parsed object reach the output.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	internal sealed class AlgorithmIdentifier
	{
		public string AlgorithmOid = "";
		public byte[] Parameters = null;
		/// <summary>
		/// When non-null, EncodeWithTag regenerates Parameters from this object for the matching
		/// OIDs and overwrites the raw bytes.
		/// </summary>
		public object ParameterObject = null;

		public void Decode(Asn1Parser d)
		{
			DecodeWithTag(d, 48);
		}

		/// <summary>
		/// The tag parameter lets the identifier be read under a context tag as well as the default
		/// SEQUENCE tag 48 (0x30).
		/// </summary>
		public void DecodeWithTag(Asn1Parser d, int e)
		{
			d.ExpectTag(e);
			AlgorithmOid = d.ReadOid();
			if (d.HasMoreChildren())
			{
				if (d.ReadTag() == 5)
				{
					d.ReadNull();
					Parameters = CryptoSettings.a;
				}
				else
				{
					Parameters = d.ReadOctetString();
					// The payload is parsed a second time through a new Asn1Parser over the
					// captured bytes, so Parameters and ParameterObject describe the same content.
					if (AlgorithmOid.Equals("1.2.840.113549.1.1.10"))
					{
						MessageHeader f = new MessageHeader();
						f.Read(new Asn1Parser(Parameters));
						ParameterObject = f;
					}
					else if (AlgorithmOid.Equals("1.2.840.113549.1.5.13"))
					{
						PbeKeyInfo g = new PbeKeyInfo();
						g.ReadFrom(new Asn1Parser(Parameters));
						ParameterObject = g;
					}
					else if (AlgorithmOid.Equals("1.2.840.113549.1.12.1.1") || AlgorithmOid.Equals("1.2.840.113549.1.12.1.2") || AlgorithmOid.Equals("1.2.840.113549.1.12.1.3") || AlgorithmOid.Equals("1.2.840.113549.1.12.1.4") || AlgorithmOid.Equals("1.2.840.113549.1.12.1.5") || AlgorithmOid.Equals("1.2.840.113549.1.12.1.6"))
					{
						EncodedBlob h = new EncodedBlob();
						h.ReadBlob(new Asn1Parser(Parameters));
						ParameterObject = h;
					}
					else if (AlgorithmOid.Equals("1.2.840.10046.2.1"))
					{
						KeyBundle j = new KeyBundle();
						j.Read(new Asn1Parser(Parameters));
						ParameterObject = j;
					}
				}
			}
			else
			{
				// With no parameters, Parameters is left null, and EncodeWithTag then writes no
				// parameter field at all.
				Parameters = null;
			}
			d.EndElement();
		}

		public void Encode(Asn1Builder d)
		{
			EncodeWithTag(d, 48);
		}

		public void EncodeWithTag(Asn1Builder d, int e)
		{
			d.BeginElement(e);
			d.WriteOidString(this.AlgorithmOid);
			// Only the three OIDs below are re-encoded from ParameterObject; any other OID,
			// including those decoded into EncodedBlob, keeps its existing Parameters bytes.
			if (ParameterObject != null)
			{
				Asn1Builder f = new Asn1Builder();
				if (AlgorithmOid.Equals("1.2.840.113549.1.1.10"))
				{
					if (ParameterObject is MessageHeader)
					{
						((MessageHeader)ParameterObject).Write(f);
					}
					// Parameters is replaced with the builder's output whether or not the type
					// check above passed.
					Parameters = f.ToByteArray();
				}
				else if (AlgorithmOid.Equals("1.2.840.10046.2.1"))
				{
					if (ParameterObject is KeyBundle)
					{
						((KeyBundle)ParameterObject).Write(f);
					}
					Parameters = f.ToByteArray();
				}
				else if (AlgorithmOid.Equals("1.2.840.113549.1.5.13"))
				{
					if (ParameterObject is PbeKeyInfo)
					{
						((PbeKeyInfo)ParameterObject).WriteTo(f);
					}
					Parameters = f.ToByteArray();
				}
			}
			if (Parameters != null)
			{
				// A zero-length array is written as an ASN.1 NULL and a longer one as raw content;
				// a null array was skipped by the check above.
				if (Parameters.Length == 0)
				{
					d.WriteNull();
				}
				else
				{
					d.WriteRawContent(Parameters);
				}
			}
			d.EndElement();
		}
	}
}
