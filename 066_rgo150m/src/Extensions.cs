/*
 * A SEQUENCE (tag 48) of Extension items. AddExtension appends one. Writing throws TwK 222 on any
 * non-Extension item, with nothing sent to output. Reading replaces the list and decodes items
 * until content.N() is true.
 */
using System;

namespace rgo150m
{
	internal sealed class Extensions : DuI
	{

		internal TYv Items = new TYv();

		public Extensions()
		{
			this.P = 48;
		}

		public void AddExtension(Extension extension)
		{
			this.Items.Add(extension);
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			for (int index = 0; index < this.Items.u(); index++)
			{
				if (!(this.Items.o(index) is Extension))
				{
					throw new TwK(222, "Type validation error in Extensions.");
				}
				((Extension)this.Items.o(index)).ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Items = new TYv();
			while (!content.N())
			{
				Extension extension = new Extension();
				extension.iA(content);
				this.Items.Add(extension);
			}
			content.m();
		}
	}
}
