using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using System.Text;

namespace Ciphers
{
    /// <summary>
    /// Wraps one entry chosen in the directory picker. Fields stay null when the entry lacks the
    /// matching value or the account lookup fails.
    /// </summary>
    internal sealed class AccountResolver
    {
        /// <summary>
        /// Runs once, before any member of this type is used.
        /// </summary>
        [SecuritySafeCritical]
        static AccountResolver()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        public string Name;
        public string Comment;
        public string Path;
        public string Source;
        public object[] Arguments;
        public string AccountName;

        [DllImport("advapi32.dll", EntryPoint = "LookupAccountSid", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool LookupAccountSid(
                string systemName,
                [MarshalAs(UnmanagedType.LPArray)]
            byte[] sid,
                StringBuilder name,
                ref int nameLength,
                StringBuilder domainName,
                ref int domainNameLength,
                out ႨႤႥ use
            );

        /// <summary>
        /// Strings are read from native pointers in the entry. The account name is set only when a
        /// SID is present and resolves.
        /// </summary>
        public AccountResolver(ႨႤႤ selection)
        {
            Name = MarshalHelper.PtrToString(selection.Ⴄ, 169, 213);
            Comment = MarshalHelper.PtrToString(selection.Ⴗ, 487, 411);
            Path = MarshalHelper.PtrToString(selection.Ⴓ, 862, 802);
            Source = MarshalHelper.PtrToString(selection.Ⴃ, 522, 630);
            if (selection.Ⴐ != IntPtr.Zero)
            {
                Arguments = new object[1];
                Arguments[0] = CryptoUtil.FromNativeVariant(selection.Ⴐ, 813, 888);
                // The native value is expected to hold the SID as a byte array. A null result
                // skips the account lookup.
                byte[] sidBytes = (byte[])Arguments[0];
                if (sidBytes != null)
                {
                    object sid = ResourceBlob.ConvertToString<object>(new SecurityIdentifier(sidBytes, 0), 'ƽ', 450);
                    StringBuilder accountName = new StringBuilder(300);
                    StringBuilder domainName = new StringBuilder(300);
                    // LookupAccountSid treats these lengths as in/out character counts: buffer
                    // capacity going in, characters written (without the terminator) on success.
                    int accountLength = SerializedEntry.Ⴜ(accountName, 270, 'ı');
                    int domainLength = SerializedEntry.Ⴜ(domainName, 263, 'ĸ');
                    ႨႤႥ use;
                    bool found = LookupAccountSid(null, sidBytes, accountName, ref accountLength, domainName, ref domainLength, out use);
                    // On failure AccountName stays null and nothing is logged.
                    if (found)
                    {
                        // An empty domain, as for some well-known SIDs, yields the bare account
                        // name. Otherwise the domain and account are joined with a separator.
                        AccountName = (domainLength == 0 ? accountName.ToString(0, accountLength) : ConfigWriter.ConcatThree<string, string, string>(DirectoryScanner.Ⴅ(domainName, 0, domainLength, 'đ', 324), Program.DecryptString(620696340, typeof(DsaSignatureBase), 8, null), DirectoryScanner.Ⴅ(accountName, 0, accountLength, 'Ų', 295), 399, 'Ǵ'));
                        string format = Program.DecryptString(620692829, typeof(Compressor), 3, null);
                        object[] args = new object[2];
                        args[0] = AccountName;
                        args[1] = (string)sid;
                        TraceSink.ErrorLogger.G(format, args);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the picker's selection from a clipboard-format data block.
    /// </summary>
    internal sealed class ClipboardReader
    {
        private ResourceBlob.StateHolder holder;

        [DllImport("user32.dll", EntryPoint = "RegisterClipboardFormat")]
        internal static extern uint RegisterClipboardFormat(string format);

        [DllImport("Kernel32.dll", EntryPoint = "GlobalLock")]
        internal static extern IntPtr GlobalLock(IntPtr handle);

        [DllImport("Kernel32.dll", EntryPoint = "GlobalUnlock")]
        internal static extern void GlobalUnlock(IntPtr handle);

        internal ClipboardReader()
        {
            holder = new ResourceBlob.StateHolder();
            holder.State = (IObjectAttacher)new ႨႥႭ();
        }

        /// <summary>
        /// entries stays null when no data object is returned or the block reports zero or fewer
        /// entries.
        /// </summary>
        internal void ReadEntries(IntPtr ownerHandle, out AccountResolver[] entries)
        {
            IDataTransfer dataObject = null;
            holder.State.Query(ownerHandle, out dataObject);
            entries = null;
            if (dataObject == null)
            {
                return;
            }
            TransferMedium format = default(TransferMedium);
            DsaComponent medium = default(DsaComponent);
            format.Ⴈ = RegisterClipboardFormat(StringTable.DecodeString(1115151998, 5, null));
            format.Ⴍ = IntPtr.Zero;
            format.Ⴄ = 1;
            format.Ⴐ = -1;
            format.Ⴓ = 1;
            medium.Ⴄ = 1;
            medium.Ⴀ = IntPtr.Zero;
            medium.tr = IntPtr.Zero;
            dataObject.Fetch(ref format, ref medium);
            IntPtr data = IntPtr.Zero;
            try
            {
                data = GlobalLock(medium.Ⴀ);
                // The block starts with the entry count. Entries begin 8 bytes after the block
                // start.
                int count = CoreHelpers.ReadInt(data, 113, 'q');
                IntPtr current = new IntPtr(Md5Algorithm.IntPtrToLong(ref data, 'Ρ', 950) + 8L);
                if (count > 0)
                {
                    entries = new AccountResolver[count];
                    for (int index = 0; index < count; index++)
                    {
                        object selection = (ႨႤႤ)KeyBlobReader.ReadStructure<Type>(current, typeof(ႨႤႤ), 577, 555);
                        entries[index] = new AccountResolver(selection as ႨႤႤ);
                        // Moves to the next entry by the marshalled size of one structure, so the
                        // entries must be packed contiguously.
                        current = new IntPtr(Md5Algorithm.IntPtrToLong(ref current, '˿', 744) + StreamCryptoAdapter.GetMarshalSize<Type>(typeof(ႨႤႤ), 'N', 121));
                    }
                }
            }
            finally
            {
                // Unlock only if the lock returned a pointer.
                if (data != IntPtr.Zero)
                {
                    GlobalUnlock(data);
                }
            }
        }

        [SecuritySafeCritical]
        static ClipboardReader()
        {
            ResourceProvider.RegisterResourceResolver();
        }
    }
}
