/*
 * Represents the CertID that identifies one certificate in an OCSP request or single response: a
 * hash algorithm identifier, the hashes of the issuer's name and key, and the serial number.
 * Encode writes these as a DER SEQUENCE and Decode reads the same four children back, so
 * OcspClient can build a request and then compare each response entry with what it asked for.
 */
using System;

namespace QueryEngine
{
	internal sealed class CertId
	{
		public CertId() {
		}
		public CertId(AlgorithmIdentifier issuerName, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serialNumber) {
			this.IssuerName = issuerName;
			this.IssuerNameHash = issuerNameHash;
			this.IssuerKeyHash = issuerKeyHash;
			this.SerialNumber = serialNumber;
		}
		public byte[] Encode() {
			Asn1Reader writer = new Asn1Reader();
			writer.BeginSequence();
			writer.WriteEncoded(this.IssuerName.Encode());
			// Tag 4 is OCTET STRING, and both hashes use it in the order Decode reads them back.
			writer.WritePrimitive(this.IssuerNameHash, 4);
			writer.WritePrimitive(this.IssuerKeyHash, 4);
			writer.WriteInteger(this.SerialNumber);
			writer.EndSequence();
			return writer.ToArray();
		}
		public static CertId Decode(byte[] data) {
			Asn1Reader reader = new Asn1Reader(data);
			reader.ParseSequence();
			AlgorithmIdentifier algorithm = new AlgorithmIdentifier();
			byte[] algorithmData = reader.Child(0).Content;
			algorithm.DecodeFrom(algorithmData, 0);
			byte[] nameHash = reader.Child(1).ValueBytes();
			byte[] keyHash = reader.Child(2).ValueBytes();
			byte[] serial = reader.Child(3).Inner().Content;
			return new CertId(algorithm, nameHash, keyHash, serial);
		}
		public override bool Equals(object obj) {
			if (obj == this)
			{
				return true;
			}
			if (!(obj is CertId))
			{
				return false;
			}
			CertId other = (CertId)obj;
			// Only the algorithm OID value is compared, not any algorithm parameters; the three
			// byte arrays are compared by content.
			return this.IssuerName.Oid.Value.Equals(other.IssuerName.Oid.Value) && ByteStringHelper.BytesEqual(this.IssuerNameHash, other.IssuerNameHash) && ByteStringHelper.BytesEqual(this.IssuerKeyHash, other.IssuerKeyHash) && ByteStringHelper.BytesEqual(this.SerialNumber, other.SerialNumber);
		}
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		internal AlgorithmIdentifier IssuerName = new AlgorithmIdentifier();
		internal byte[] IssuerNameHash = SessionBase.EmptyBytes;
		internal byte[] IssuerKeyHash = SessionBase.EmptyBytes;
		internal byte[] SerialNumber = SessionBase.EmptyBytes;
	}
}
