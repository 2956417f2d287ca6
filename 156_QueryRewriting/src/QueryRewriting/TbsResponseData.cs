/*
 * Decodes and re-encodes response data: an optional version, a signature algorithm, a responder
 * name, a produced-at time, and an optional next update, response list and [0] extensions.
 * Optional parts are recognised, in a fixed order, by the tag value ReadTag returns. Missing parts
 * stay null, or -1 for Version.
 */
using System;

namespace QueryRewriting
{
	internal sealed class TbsResponseData
	{
		public int Version = -1;
		public AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
		public ResponderX509Name ResponderName = new ResponderX509Name();
		public DateTimeValue ProducedAt = new DateTimeValue();
		public DateTimeValue NextUpdate = null;
		public System.Collections.Generic.List<ResponseItem> Responses = null;
		public System.Collections.Generic.List<ExtensionItem> Extensions = null;

		public void Decode(Asn1Parser d)
		{
			d.BeginSequence();
			int e = d.ReadTag();
			// A version is present only when an INTEGER (tag 2) comes first; Encode writes it back
			// only when it is non-negative, so -1 means absent.
			if (e == 2)
			{
				Version = d.ReadInt32();
			}
			SignatureAlgorithm.Decode(d);
			ResponderName.Decode(d);
			ProducedAt = d.ReadTime();
			if (d.HasMoreChildren())
			{
				e = d.ReadTag();
				// 23 and 24 are the UTCTime and GeneralizedTime tags.
				if (e == 23 || e == 24)
				{
					this.NextUpdate = d.ReadTime();
				}
				if (d.HasMoreChildren())
				{
					e = d.ReadTag();
					// A SEQUENCE (48) here is the response list. Responses stays null when it is
					// missing and becomes a list, possibly empty, when it is present.
					if (e == 48)
					{
						Responses = new System.Collections.Generic.List<ResponseItem>();
						d.BeginSequence();
						while (d.HasMoreChildren())
						{
							ResponseItem f = new ResponseItem();
							f.D(d);
							Responses.Add(f);
						}
						d.EndSequence();
					}
					if (d.HasMoreChildren())
					{
						e = d.ReadTag();
						if (e == 160)
						{
							d.ExpectTag(e);
							Extensions = new System.Collections.Generic.List<ExtensionItem>();
							ExtensionItem.S(d, Extensions);
							d.EndElement();
						}
					}
				}
			}
			d.EndSequence();
		}

		/// <summary>
		/// Writes the fields in the order Decode reads them and leaves out NextUpdate, Responses
		/// and Extensions when they are null.
		/// </summary>
		public void Encode(Asn1Builder d)
		{
			d.BeginSequence();
			if (Version >= 0)
			{
				d.WriteInteger(Version);
			}
			SignatureAlgorithm.Encode(d);
			ResponderName.Encode(d);
			d.WriteTime(ProducedAt);
			if (this.NextUpdate != null)
			{
				d.WriteTime(this.NextUpdate);
			}
			if (this.Responses != null)
			{
				d.BeginSequence();
				var iii = 0;
				for(; iii < this.Responses.Count; iii++)
				{
					ResponseItem f = this.Responses[iii];
					f.b(d);
				}
				d.EndSequence();
			}
			if (this.Extensions != null)
			{
				// Extensions are wrapped in a [0] constructed element, the same 160 tag Decode
				// looks for.
				d.BeginElement(160);
				ExtensionItem.c(this.Extensions, d);
				d.EndElement();
			}
			d.EndSequence();
		}
	}
}
