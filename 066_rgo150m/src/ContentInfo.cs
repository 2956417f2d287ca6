/*
 * A CMS-style ContentInfo: a SEQUENCE (tag 48) of a content-type OID and an optional wrapper under
 * tag 160. When reading, the type of the wrapper's inner object is chosen from the OID. Writing
 * emits the wrapper only when Content.o() holds. Reading treats the wrapper as present exactly
 * when content.N() is false after the OID.
 */
using System;

namespace rgo150m
{
	internal sealed class ContentInfo : DuI
	{

		internal ContentType ContentType = new ContentType();

		internal ExplicitTag Content = new ExplicitTag(160);

		internal bool Encapsulated = false;

		public ContentInfo()
		{
			this.P = 48;
		}

		public ContentInfo(bool encapsulated)
		{
			this.P = 48;
			this.Encapsulated = encapsulated;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.ContentType.ih(content);
			if (this.Content.o())
			{
				this.Content.ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.ContentType.iA(content);
			// If nothing follows the OID, content.m() runs and the method returns before the OID
			// is checked. An unknown type with no content is therefore accepted.
			this.Content.u(!content.N());
			if (!this.Content.o())
			{
				content.m();
				return;
			}
			TwK error = null;
			// The five OIDs map, in order, to enveloped, signed, plain, compressed and encrypted
			// data. For example, 1.2.840.113549.1.7.2 reads a SignedData into the wrapper.
			if (this.ContentType.Y.Equals("1.2.840.113549.1.7.3"))
			{
				this.Content.ReadContent(content, new EnvelopedData());
			}
			else
			{
				if (this.ContentType.Y.Equals("1.2.840.113549.1.7.2"))
				{
					this.Content.ReadContent(content, new SignedData());
				}
				else
				{
					if (this.ContentType.Y.Equals("1.2.840.113549.1.7.1"))
					{
						this.Content.ReadContent(content, new Data());
					}
					else
					{
						if (this.ContentType.Y.Equals("1.2.840.113549.1.9.16.1.9"))
						{
							this.Content.ReadContent(content, new CompressedData());
						}
						else
						{
							if (this.ContentType.Y.Equals("1.2.840.113549.1.7.6"))
							{
								this.Content.ReadContent(content, new EncryptedData());
							}
							else
							{
								// An unknown OID is only recorded here. It is thrown after
								// content.m(), so the nested reader is closed first.
								error = new TwK(224, "Unrecognized Content-Type object identifier " + this.ContentType.Y);
							}
						}
					}
				}
			}
			content.m();
			if (error != null)
			{
				throw error;
			}
		}
	}
}
