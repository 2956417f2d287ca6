/*
 * Holds a path, an owning channel and an index; Clone builds a new instance from the path and
 * owner, so its Index starts again at zero.
 */
using System;
using System.Security;
using System.IO;

namespace ConnectionProperties
{
	internal sealed class CommandSnapshot: AuthenticationBase2
		{
			public string Path = "";
			public ChannelBase2 Owner = null;
			public int Index = 0;

			public CommandSnapshot( string path, ChannelBase2 owner )
			{
				Path = path;
				Owner = owner;
			}
			public override object Clone()
			{
				CommandSnapshot clone = new CommandSnapshot( Path, Owner);

				return clone;
			}
        }
}
