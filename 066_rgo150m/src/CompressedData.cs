/*
 * A SEQUENCE (tag 48) of a version, a compression algorithm identifier and an embedded
 * ContentInfo. That ContentInfo picks its inner type from its own OID, so compressed data can hold
 * any type ContentInfo recognises, including another CompressedData.
 */
using System;

namespace rgo150m
{
	internal sealed class CompressedData : DuI
	{

		internal CmsVersion Version = new CmsVersion();

		internal CompressionAlgorithmIdentifier CompressionAlgorithm = new CompressionAlgorithmIdentifier();

		internal ContentInfo EncapsulatedContentInfo = new ContentInfo();

		public CompressedData()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Version.ih(content);
			this.CompressionAlgorithm.ih(content);
			this.EncapsulatedContentInfo.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Version.iA(content);
			this.CompressionAlgorithm.iA(content);
			this.EncapsulatedContentInfo.iA(content);
			content.m();
		}
	}
}
