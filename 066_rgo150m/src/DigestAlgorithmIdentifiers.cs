/*
 * A SET (tag 49) of DigestAlgorithmIdentifier entries. Writing type-checks each item and throws
 * TwK 222 on the first mismatch, before anything reaches output. Reading clears the list and
 * decodes identifiers until content.N() is true, so an empty set yields an empty list.
 */
using System;

namespace rgo150m
{
	internal sealed class DigestAlgorithmIdentifiers : DuI
	{

		internal TYv Algorithms = new TYv();

		public DigestAlgorithmIdentifiers()
		{
			this.P = 49;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			for (int index = 0; index < this.Algorithms.u(); index++)
			{
				if (!(this.Algorithms.o(index) is DigestAlgorithmIdentifier))
				{
					throw new TwK(222, "Type validation error in DigestAlgorithmIdentifiers.");
				}
				((DigestAlgorithmIdentifier)this.Algorithms.o(index)).ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Algorithms = new TYv();
			while (!content.N())
			{
				DigestAlgorithmIdentifier algorithm = new DigestAlgorithmIdentifier();
				algorithm.iA(content);
				this.Algorithms.Add(algorithm);
			}
			content.m();
		}
	}
}
