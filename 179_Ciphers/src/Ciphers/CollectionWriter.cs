/*
 * Serializes a container of FrameReader items into one segment, and adds static generic wrappers
 * for stopping a service, parsing an enum, adding to a Hashtable and reading or setting Windows
 * Forms properties.
 */
using System;
using System.Collections;
using System.Security;
using System.ServiceProcess;
using System.Windows.Forms;
using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed class CollectionWriter : ChildContainer
	{
		public CollectionWriter()
		{
			Channel = 49;
		}

		[SecuritySafeCritical]
		static CollectionWriter()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public override void Serialize(BerStream output)
		{
			BerStream stream = new BerStream();
			for (int index = 0; index < items.Size(); ++index)
			{
				if (!(items.Get(index) is FrameReader))
				{
					throw new TextCodecException(222, SecureBlobLoader.DecodeString(2, 1889564885, '÷'));
				}
				((FrameReader)items.Get(index)).Serialize(stream);
			}

			// Children go into a separate stream first, so Channel, set to 49 in the constructor,
			// applies to their encoding as a whole before it reaches output as one segment.
			stream.SetStateLength(Channel);
			output.WriteSegment(stream.EncodeToSegment());
		}

		protected internal override FrameReader CreateChild()
		{
			object child = null;
			child = new FrameReader();
			return (FrameReader) child;
		}

		[SecuritySafeCritical]
		internal static void StopService<T0>(T0 service, short keyA, char keyB) where T0 : ServiceController
		{
			service.Stop();
		}

		[SecuritySafeCritical]
		internal static object ParseEnum<T0, T1>(T0 enumType, T1 value, char keyA, short keyB) where T0 : Type where T1 : class
		{
			// value must actually be a string, or the cast throws; Enum.Parse also throws when the
			// text names no member of enumType.
			return Enum.Parse(enumType, (string)(object)value);
		}

		[SecuritySafeCritical]
		internal static void AddToTable<T0, T1, T2>(T0 table, T2 key, T1 value, int keyA, int keyB) where T0 : Hashtable
		{
			// Hashtable.Add throws on a duplicate or null key rather than replacing the entry.
			table.Add((object)key, (object)value);
		}

		[SecuritySafeCritical]
		internal static void SetTabIndex<T0>(T0 tabControl, int index, char keyA, int keyB) where T0 : TabControl
		{
			tabControl.SelectedIndex = index;
		}

		[SecuritySafeCritical]
		internal static Padding GetControlPadding<T0>(T0 control, short keyA, short keyB) where T0 : Control
		{
			return control.Padding;
		}
	}
}
