using System;
using System.Runtime.CompilerServices;

namespace Aggregates{
	/**
		*<pre>
		* RSAPrivateKey ::= SEQUENCE {
		*           version Version,
		*           modulus INTEGER, -- n
		*           publicExponent INTEGER, -- e
		*           privateExponent INTEGER, -- d
		*           prime1 INTEGER, -- p
		*           prime2 INTEGER, -- q
		*           exponent1 INTEGER, -- d mod (p-1)
		*           exponent2 INTEGER, -- d mod (q-1)
		*           coefficient INTEGER, -- (inverse of q) mod p
		*           otherPrimeInfos OtherPrimeInfos OPTIONAL
		*           }
		* Version ::= INTEGER { two-prime(0), multi(1) }
		* (CONSTRAINED BY
		* {-- version must be multi if otherPrimeInfos present --})
		* </pre>
		*/
	internal sealed class RsaPrivateKey : Asn1Element{
		/// <summary>
		/// Fields are declared in wire order. Only the other-prime list is optional; it is detected
		/// by a SEQUENCE tag after the coefficient.
		/// </summary>
		internal Asn1Version Version = new Asn1Version();  //版本号 
		internal RawIntegerElement Modulus = new RawIntegerElement();  //n系数 模 n
		internal RawIntegerElement PublicExponent = new RawIntegerElement ();  //e系数公钥指数
		internal RawIntegerElement PrivateExponent = new RawIntegerElement ();  //d系数 私钥指数
		internal RawIntegerElement Prime1 = new RawIntegerElement ();  //p系数
		internal RawIntegerElement Prime2 = new RawIntegerElement ();  //q系数
		internal RawIntegerElement Exponent1 = new RawIntegerElement ();  //exponent1 e1
		internal RawIntegerElement Exponent2 = new RawIntegerElement ();  //exponent2 e2
		internal RawIntegerElement Coefficient = new RawIntegerElement ();  //coefficient inverse of q mod p
		internal OtherPrimeInfoList OtherPrimeInfos = new OtherPrimeInfoList ();  //OtherPrimeInfos 
		private bool otherPrimeInfosChecked = false;

		public RsaPrivateKey () {
			k = 48;
		}
		
		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			this.Version.Encode (inner);
			this.Modulus.Encode (inner);
			this.PublicExponent.Encode (inner);
			this.PrivateExponent.Encode (inner);
			this.Prime1.Encode (inner);
			this.Prime2.Encode (inner);
			this.Exponent1.Encode (inner);
			this.Exponent2.Encode (inner);
			this.Coefficient.Encode (inner);
			// The other-prime list is written only when flagged, and it gets
			// its own SEQUENCE tag 48.
			if (((Asn1Element)this.OtherPrimeInfos).M ()) {
				this.OtherPrimeInfos.F (48);
				this.OtherPrimeInfos.Encode (inner);
			}
			inner.H (k);
			writer.a (inner.nu());
		}
		
		/// <summary>
		/// The nine required fields are decoded in order. The first incomplete one returns its
		/// offset and skips the H step.
		/// </summary>
		protected internal override int Decode(byte[] data, int offset) {
			offset = this.Version.DecodeInto (data, offset);
			if (!this.Version.X)
				return offset;
			offset = this.Modulus.DecodeInto (data, offset);
			if (!this.Modulus.X)
				return offset;
			offset = this.PublicExponent.DecodeInto (data, offset);
			if (!this.PublicExponent.X)
				return offset;
			offset = this.PrivateExponent.DecodeInto (data, offset);
			if (!this.PrivateExponent.X)
				return offset;
			offset = this.Prime1.DecodeInto (data, offset);
			if (!this.Prime1.X)
				return offset;
			offset = this.Prime2.DecodeInto (data, offset);
			if (!this.Prime2.X)
				return offset;
			offset = this.Exponent1.DecodeInto (data, offset);
			if (!this.Exponent1.X)
				return offset;
			offset = this.Exponent2.DecodeInto (data, offset);
			if (!this.Exponent2.X)
				return offset;
			offset = this.Coefficient.DecodeInto (data, offset);
			if (!this.Coefficient.X)
				return offset;
			if (!otherPrimeInfosChecked) {
				// For a two-prime key the data ends after the coefficient, so the element is
				// finished here with no more data read.
				if (offset >= data.Length) {
					 offset = H (data, offset);
					return offset;
				}
				CheckOtherPrimeInfos (data, offset);
			}
			if (((Asn1Element)this.OtherPrimeInfos).M ()) {
				offset = this.OtherPrimeInfos.DecodeInto (data,offset);
				}

			offset = H (data, offset);
			return offset;
		}
		private void CheckOtherPrimeInfos(byte[] data, int offset) {
			// The flag is only ever set true; a non-SEQUENCE tag leaves it as it was.
			if (c (data, offset) == 48) {
				this.OtherPrimeInfos.D (true);
			}
			otherPrimeInfosChecked = true;
		}
	}
}
