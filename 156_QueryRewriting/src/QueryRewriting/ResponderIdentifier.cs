/*
 * Decodes response data in this order: an optional [0] version, a responder given either by a [1]
 * name or a [2] key hash, a time, a sequence of SingleResponse entries, and optional [1]
 * extensions. Extensions stays null unless that trailing element is present.
 */
using System;

namespace QueryRewriting
{
	internal sealed class ResponderIdentifier
	{
		public int Version = 0;
		public ResponderX509Name ResponderName = null;
		public byte[] KeyHash = null;
		public string ResponderText = "";
		public System.Collections.Generic.List<SingleResponse> SingleResponses = new System.Collections.Generic.List<SingleResponse>();
		public System.Collections.Generic.List<ExtensionItem> Extensions = null;

		public void Decode(Asn1Parser d)
		{
			d.BeginSequence();
			int e = d.ReadTag();
			// Without the [0] wrapper the version stays 0; with it, the next tag is read again to
			// choose the responder form.
			if (e == 160)
			{
				d.ExpectTag(e);
				Version = d.ReadInt32();
				d.EndElement();
				e = d.ReadTag();
			}
			else
			{
				Version = 0;
			}
			// Exactly one of ResponderName and KeyHash ends up non-null; any other tag throws.
			if (e == 161)
			{
				d.ExpectTag(e);
				ResponderName = new ResponderX509Name();
				ResponderName.Decode(d);
				d.EndElement();
			}
			else if (e == 162)
			{
				d.ExpectTag(e);
				KeyHash = d.ReadValueBytes();
				d.EndElement();
			}
			else
			{
				throw new PgpException(446, "Unsupported ResponderID type: " + e);
			}
			// The time read right after the responder choice goes into ResponderText.
			ResponderText = d.ReadGeneralizedTimeString();
			d.BeginSequence();
			// SingleResponses starts non-empty-capable and is never cleared, so decoding twice
			// into one instance appends entries.
			while (d.HasMoreChildren())
			{
				SingleResponse f = new SingleResponse();
				f.Decode(d);
				SingleResponses.Add(f);
			}
			d.EndSequence();
			if (d.HasMoreChildren())
			{
				e = d.ReadTag();
				if (e == 161)
				{
					Extensions = new System.Collections.Generic.List<ExtensionItem>();
					d.ExpectTag(e);
					ExtensionItem.S(d, Extensions);
					d.EndElement();
				}
			}
			d.EndSequence();
		}
	}
}
