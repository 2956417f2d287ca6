/*
 * Wraps a StoreCore so callers can read and change its items, its columns, its current key object
 * and its entries through plain get, set and add methods. It also passes store events on to an
 * optional IStoreEvents listener. Each constructor chain ends in the three-argument constructor,
 * which builds the core with this adapter and an owner and then applies fixed start-up settings.
 * Most setters and actions catch EdiException from the core and rethrow it wrapped in
 * ClientException, while most getters read straight through with no try block. The GetCore and
 * SetCore members that call Current() need the core to have a current object, and every member
 * except Dispose and the Notify methods needs a core that exists and has not been disposed.
 */
using System;
using System.IO;

namespace Archiving
{
    /// <summary>
    /// Holds one StoreCore and an optional listener; disposing the adapter disposes that core, so
    /// whoever creates an instance should dispose it when finished.
    /// </summary>
    internal class KeyStoreAdapter : KeyStoreBase, IKeyStore, IDisposable
    {
        /// <summary>
        /// Builds an adapter with no listener and no owner; both nulls pass down the chain to the
        /// three-argument constructor, where a null owner becomes the adapter itself.
        /// </summary>
        public KeyStoreAdapter() : this((IStoreEvents)null)
        {
        }

        /// <summary>
        /// Chains on with a null owner, so the core is given this adapter as its owner.
        /// </summary>
        public KeyStoreAdapter(IStoreEvents listener) : this(listener, (object)null)
        {
        }

        /// <summary>
        /// The wrapped store. It is null before the constructor assigns it, stays null if
        /// StoreCore's constructor throws, and is null again after Dispose; apart from Dispose and
        /// the Notify methods, every member dereferences it without a null check.
        /// </summary>
        StoreCore core = (StoreCore)null;
        /// <summary>
        /// Listener for the Notify methods. It is only assigned in the constructor, and a null
        /// value makes every Notify call return without doing anything.
        /// </summary>
        IStoreEvents storeEvents = null;

        /// <summary>
        /// Every constructor path ends here, so this is the one place where the listener is stored
        /// and the core is created and configured.
        /// </summary>
        public KeyStoreAdapter(IStoreEvents listener, object owner)
        {
            // The listener is stored before the core is created, so it is already set when the
            // core, which receives this adapter, comes into being.
            storeEvents = listener;
            // An EdiException from creating or configuring the core is caught and dropped, so
            // construction does not throw it; if it comes from the StoreCore constructor, core
            // keeps its null initial value, and if it comes from a later setting, the settings
            // after it are not applied.
            try
            {
                // The core receives this adapter as its first argument and, as owner, the given
                // object or, when that is null, the adapter itself; for example, new
                // KeyStoreAdapter(listener) passes this for both.
                this.core = new StoreCore(this, owner == null ? (object)this : owner);
                // Start-up settings run in this order right after creation. Layout 3 is the value
                // GetCoreLayoutName reports as NONE, and the core starts out not visible.
                this.core.SetMode(0);
                this.core.SetPriority(21);
                this.core.SetVisible(false);
                this.core.SetLayout(3);
            }
            catch (EdiException)
            {
            }
        }

        /// <summary>
        /// Disposes the core at most once. A second call finds the field null and returns without
        /// touching anything.
        /// </summary>
        public void Dispose()
        {
            bool isNull = this.core == null;
            if (!isNull)
            {
                this.core.Dispose();
                // Clearing the field makes repeated Dispose calls return at once; any other member
                // called after this dereferences null and throws NullReferenceException.
                this.core = (StoreCore)null;
            }
        }

        /// <summary>
        /// Looks the item up by key in the core's Items() collection and casts it to StoreItem.
        /// Each GetItem method repeats this lookup on every call, and because there is no try
        /// block, an exception from the lookup, the cast or the item reaches the caller unwrapped.
        /// </summary>
        public virtual string GetItemTitle(object key)
        {
            string value = ((StoreItem)this.core.Items()[key]).GetTitle();
            return value;
        }

        /// <summary>
        /// Same keyed lookup as GetItemTitle; a null element casts to StoreItem without error and
        /// then fails with NullReferenceException on the GetRank call.
        /// </summary>
        public virtual int GetItemRank(object key)
        {
            int value = ((StoreItem)this.core.Items()[key]).GetRank();
            return value;
        }

        public virtual string GetItemLabel(object key)
        {
            string value = ((StoreItem)this.core.Items()[key]).GetLabel();
            return value;
        }

        public virtual string GetItemDetail(object key)
        {
            string value = ((StoreItem)this.core.Items()[key]).GetDetail();
            return value;
        }

        /// <summary>
        /// Returns whatever array the item's GetBytes gives; unlike the byte setters, this method
        /// makes no copy of its own.
        /// </summary>
        public virtual byte[] GetItemBytes(object key)
        {
            byte[] value = ((StoreItem)this.core.Items()[key]).GetBytes();
            return value;
        }

        /// <summary>
        /// Stores a copy made by Array.Clone, so later changes to the caller's data do not reach
        /// the item. A null data stays null through the ?. operator and is handed on as null.
        /// </summary>
        public virtual void SetItemBytes(object key, byte[] data)
        {
            try
            {
                ((StoreItem)this.core.Items()[key]).SetBytes((byte[])data?.Clone());
            }
            catch (EdiException ex)
            {
                // The core's EdiException becomes the inner argument of ClientException;
                // exceptions of any other type, such as a failed cast or a missing key, pass
                // through this catch unchanged.
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes the array, offset and length to ByteConverter.CopyRange and stores only what it
        /// returns; any bounds checking happens inside that helper or in the item.
        /// </summary>
        public virtual void SetItemBytesRange(object key, byte[] data, int offset, int length)
        {
            try
            {
                ((StoreItem)this.core.Items()[key]).SetBytes(ByteConverter.CopyRange(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The text is turned into bytes by ByteConverter.ToBytes and stored through the same
        /// SetBytes call the byte overloads use, so the item receives bytes, not the string.
        /// </summary>
        public virtual void SetItemText(object key, string text)
        {
            try
            {
                ((StoreItem)this.core.Items()[key]).SetBytes(ByteConverter.ToBytes(text));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only access: nothing in this adapter sets the note on an item, so its value comes
        /// from wherever the core fills its items.
        /// </summary>
        public virtual string GetItemNote(object key)
        {
            string value = ((StoreItem)this.core.Items()[key]).GetNote();
            return value;
        }

        public virtual bool GetItemFlag(object key)
        {
            bool value = ((StoreItem)this.core.Items()[key]).GetFlag();
            return value;
        }

        /// <summary>
        /// Same per-call lookup as the other item getters, reading the item's code string without
        /// conversion.
        /// </summary>
        public virtual string GetItemCode(object key)
        {
            string value = ((StoreItem)this.core.Items()[key]).GetCode();
            return value;
        }

        public virtual string GetItemSummary(object key)
        {
            string value = ((StoreItem)this.core.Items()[key]).GetSummary();
            return value;
        }

        /// <summary>
        /// Returns the item's own count as an int; it is unrelated to the number of entries in
        /// Items().
        /// </summary>
        public virtual int GetItemCount(object key)
        {
            int value = ((StoreItem)this.core.Items()[key]).GetCount();
            return value;
        }

        public virtual int GetItemIndex(object key)
        {
            int value = ((StoreItem)this.core.Items()[key]).GetIndex();
            return value;
        }

        public virtual string GetItemOrigin(object key)
        {
            string value = ((StoreItem)this.core.Items()[key]).GetOrigin();
            return value;
        }

        /// <summary>
        /// Store-level members such as this one call the core directly rather than an item or
        /// Current(), so they only need a live core.
        /// </summary>
        public virtual int GetCapacity()
        {
            int value = this.core.GetCapacity();
            return value;
        }

        /// <summary>
        /// The limit is passed as given, with no range check here; any EdiException the core raises
        /// for it comes back as ClientException.
        /// </summary>
        public virtual void SetLimit(int limit)
        {
            try
            {
                this.core.SetLimit(limit);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTag()
        {
            string value = this.core.GetTag();
            return value;
        }

        /// <summary>
        /// Tag is a store-level value held by the core, separate from the current object's tag read
        /// by GetCoreTag.
        /// </summary>
        public virtual void SetTag(string tag)
        {
            try
            {
                this.core.SetTag(tag);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Only a getter exists for the revision here; this adapter never changes it.
        /// </summary>
        public virtual int GetRevision()
        {
            int value = this.core.GetRevision();
            return value;
        }

        /// <summary>
        /// The constructor already set mode 0; a call here replaces that starting value.
        /// </summary>
        public virtual void SetMode(int mode)
        {
            try
            {
                this.core.SetMode(mode);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read straight through; only SetEnabled wraps core errors.
        /// </summary>
        public virtual bool IsEnabled()
        {
            bool value = this.core.IsEnabled();
            return value;
        }

        public virtual void SetEnabled(bool enabled)
        {
            try
            {
                this.core.SetEnabled(enabled);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The store-level label, distinct from the per-item label read by GetItemLabel.
        /// </summary>
        public virtual string GetLabel()
        {
            string value = this.core.GetLabel();
            return value;
        }

        public virtual void SetLabel(string label)
        {
            try
            {
                this.core.SetLabel(label);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetPriority()
        {
            int value = this.core.GetPriority();
            return value;
        }

        /// <summary>
        /// Replaces the starting priority of 21 set by the constructor.
        /// </summary>
        public virtual void SetPriority(int priority)
        {
            try
            {
                this.core.SetPriority(priority);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual bool IsVisible()
        {
            bool value = this.core.IsVisible();
            return value;
        }

        /// <summary>
        /// The core starts out not visible; passing true here changes that.
        /// </summary>
        public virtual void SetVisible(bool visible)
        {
            try
            {
                this.core.SetVisible(visible);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Each Add method builds a new KeyMaterial and passes it to core.AddKey; this one uses the
        /// parameterless KeyMaterial constructor.
        /// </summary>
        public virtual void AddEmpty()
        {
            try
            {
                this.core.AddKey(new KeyMaterial());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The string goes to KeyMaterial unchanged; no ByteConverter step is applied here, unlike
        /// in SetItemText.
        /// </summary>
        public virtual void AddText(string text)
        {
            try
            {
                this.core.AddKey(new KeyMaterial(text));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The array is cloned before KeyMaterial sees it, so the caller may reuse or change data
        /// afterwards; null is passed on as null.
        /// </summary>
        public virtual void AddBytes(byte[] data)
        {
            try
            {
                this.core.AddKey(new KeyMaterial((byte[])data?.Clone()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The AddRecord and AddExtendedRecord overloads differ only in whether store and subject
        /// are strings or byte arrays. Byte arrays are always cloned first and strings are passed
        /// as they are; storeKind is passed through unchecked.
        /// </summary>
        public virtual void AddRecord(int storeKind, string store, string password, string subject)
        {
            try
            {
                this.core.AddKey(new KeyMaterial(storeKind, store, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same as the four-string AddRecord, with detail passed as a fifth KeyMaterial argument.
        /// </summary>
        public virtual void AddExtendedRecord(int storeKind, string store, string password, string subject, string detail)
        {
            try
            {
                this.core.AddKey(new KeyMaterial(storeKind, store, password, subject, detail));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Only subject is a byte array here, so only it is cloned; store is a string and is passed
        /// as given.
        /// </summary>
        public virtual void AddRecord(int storeKind, string store, string password, byte[] subject)
        {
            try
            {
                this.core.AddKey(new KeyMaterial(storeKind, store, password, (byte[])subject?.Clone()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Here store is the byte array that gets cloned, while subject stays a string.
        /// </summary>
        public virtual void AddRecord(int storeKind, byte[] store, string password, string subject)
        {
            try
            {
                this.core.AddKey(new KeyMaterial(storeKind, (byte[])store?.Clone(), password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Extended form of the byte-array store overload; detail is passed on unchanged.
        /// </summary>
        public virtual void AddExtendedRecord(int storeKind, byte[] store, string password, string subject, string detail)
        {
            try
            {
                this.core.AddKey(new KeyMaterial(storeKind, (byte[])store?.Clone(), password, subject, detail));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Both arrays are cloned independently, so either may be null without affecting the other.
        /// </summary>
        public virtual void AddRecord(int storeKind, byte[] store, string password, byte[] subject)
        {
            try
            {
                this.core.AddKey(new KeyMaterial(storeKind, (byte[])store?.Clone(), password, (byte[])subject?.Clone()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reports whether the core has no current object. The members that call Current() use its
        /// result without a check, so callers should see false here before using them.
        /// </summary>
        public virtual bool IsCoreDetached()
        {
            try
            {
                // Unlike most getters, this call is wrapped, so an EdiException from Current()
                // reaches the caller as ClientException.
                return this.core.Current() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads from the current object; when Current() returns null, this throws
        /// NullReferenceException, which is not converted.
        /// </summary>
        public virtual string GetCoreName()
        {
            string value = this.core.Current().GetName();
            return value;
        }

        /// <summary>
        /// Returns the array from the current object's GetBytes; no copy is made here.
        /// </summary>
        public virtual byte[] GetCoreBytes()
        {
            byte[] value = this.core.Current().GetBytes();
            return value;
        }

        /// <summary>
        /// Cloned like the item setters, so the current object never shares the caller's array.
        /// </summary>
        public virtual void SetCoreBytes(byte[] data)
        {
            try
            {
                this.core.Current().SetBytes((byte[])data?.Clone());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Only the range chosen by ByteConverter.CopyRange reaches the current object.
        /// </summary>
        public virtual void SetCoreBytesRange(byte[] data, int offset, int length)
        {
            try
            {
                this.core.Current().SetBytes(ByteConverter.CopyRange(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Text overload: converts with ByteConverter.ToBytes, then stores through the same
        /// SetBytes call as the byte overloads.
        /// </summary>
        public virtual void SetCoreBytes(string text)
        {
            try
            {
                this.core.Current().SetBytes(ByteConverter.ToBytes(text));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCoreId()
        {
            string value = this.core.Current().GetId();
            return value;
        }

        public virtual string GetCoreKind()
        {
            string value = this.core.Current().GetKind();
            return value;
        }

        /// <summary>
        /// The title is only written here; this adapter has no matching GetCoreTitle.
        /// </summary>
        public virtual void SetCoreTitle(string title)
        {
            try
            {
                this.core.Current().SetTitle(title);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Like the other current-object getters, this one reads with no try block, so errors
        /// arrive as thrown.
        /// </summary>
        public virtual string GetCoreNote()
        {
            string value = this.core.Current().GetNote();
            return value;
        }

        public virtual string GetCoreAlias()
        {
            string value = this.core.Current().GetAlias();
            return value;
        }

        public virtual string GetCoreHint()
        {
            string value = this.core.Current().GetHint();
            return value;
        }

        public virtual string GetCoreTag()
        {
            string value = this.core.Current().GetTag();
            return value;
        }

        public virtual string GetCorePath()
        {
            string value = this.core.Current().GetPath();
            return value;
        }

        /// <summary>
        /// Needs a current object like the getters around it; it does not check IsCoreDetached
        /// itself.
        /// </summary>
        public virtual bool IsCoreActive()
        {
            bool value = this.core.Current().IsActive();
            return value;
        }

        public virtual string GetCoreOwner()
        {
            string value = this.core.Current().GetOwner();
            return value;
        }

        public virtual string GetCoreRegion()
        {
            string value = this.core.Current().GetRegion();
            return value;
        }

        public virtual string GetCoreSource()
        {
            string value = this.core.Current().GetSource();
            return value;
        }

        /// <summary>
        /// The source string is passed as given; validating it is left to the current object.
        /// </summary>
        public virtual void SetCoreSource(string source)
        {
            try
            {
                this.core.Current().SetSource(source);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The length is read from the current object as an int and is not computed here from
        /// GetCoreBytes or GetCoreData.
        /// </summary>
        public virtual int GetCoreLength()
        {
            int value = this.core.Current().GetLength();
            return value;
        }

        public virtual string GetCoreFormat()
        {
            string value = this.core.Current().GetFormat();
            return value;
        }

        public virtual string GetCoreScope()
        {
            string value = this.core.Current().GetScope();
            return value;
        }

        /// <summary>
        /// Uses the current object's GetData and SetData, a different pair of calls from GetBytes
        /// and SetBytes above.
        /// </summary>
        public virtual byte[] GetCoreData()
        {
            byte[] value = this.core.Current().GetData();
            return value;
        }

        /// <summary>
        /// Cloned before storing, with null passed on as null.
        /// </summary>
        public virtual void SetCoreData(byte[] data)
        {
            try
            {
                this.core.Current().SetData((byte[])data?.Clone());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Range form of SetCoreData, using ByteConverter.CopyRange as the other range setters do.
        /// </summary>
        public virtual void SetCoreDataRange(byte[] data, int offset, int length)
        {
            try
            {
                this.core.Current().SetData(ByteConverter.CopyRange(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Text form of SetCoreData; the bytes come from ByteConverter.ToBytes.
        /// </summary>
        public virtual void SetCoreData(string text)
        {
            try
            {
                this.core.Current().SetData(ByteConverter.ToBytes(text));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCoreStamp()
        {
            string value = this.core.Current().GetStamp();
            return value;
        }

        /// <summary>
        /// The stamp is stored as a string, and no parsing or format check happens here.
        /// </summary>
        public virtual void SetCoreStamp(string stamp)
        {
            try
            {
                this.core.Current().SetStamp(stamp);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the raw integer; GetCoreStoreKindName turns it into a name.
        /// </summary>
        public virtual int GetCoreStoreKind()
        {
            int value = this.core.Current().GetStoreKind();
            return value;
        }

        /// <summary>
        /// Turns the current store kind number into its upper-case name. For example, 3 gives
        /// PFXBLOB and 99 gives AUTO, while an unlisted number ends in ClientException.
        /// </summary>
        public virtual string GetCoreStoreKindName()
        {
            int kind;
            string name;
            try
            {
                // Goes through the virtual GetCoreStoreKind, so a subclass that overrides it
                // changes what gets named here.
                kind = this.GetCoreStoreKind();
                int value = kind;
                switch (value)
                {
                    // Codes 0 to 23 map in order to the names below, and 99 maps to AUTO. This
                    // table must match the one in SetCoreStoreKind(string) so that a name that is
                    // set reads back unchanged: "pfxfile" sets 2, and 2 reads back as PFXFILE.
                    case 0:
                        name = "USER";
                        break;
                    case 1:
                        name = "MACHINE";
                        break;
                    case 2:
                        name = "PFXFILE";
                        break;
                    case 3:
                        name = "PFXBLOB";
                        break;
                    case 4:
                        name = "JKSFILE";
                        break;
                    case 5:
                        name = "JKSBLOB";
                        break;
                    case 6:
                        name = "PEMKEY_FILE";
                        break;
                    case 7:
                        name = "PEMKEY_BLOB";
                        break;
                    case 8:
                        name = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        name = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        name = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        name = "P7BFILE";
                        break;
                    case 12:
                        name = "P7BBLOB";
                        break;
                    case 13:
                        name = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        name = "PPKFILE";
                        break;
                    case 15:
                        name = "PPKBLOB";
                        break;
                    case 16:
                        name = "XMLFILE";
                        break;
                    case 17:
                        name = "XMLBLOB";
                        break;
                    case 18:
                        name = "JWKFILE";
                        break;
                    case 19:
                        name = "JWKBLOB";
                        break;
                    case 20:
                        name = "SECURITY_KEY";
                        break;
                    case 21:
                        name = "BCFKSFILE";
                        break;
                    case 22:
                        name = "BCFKSBLOB";
                        break;
                    case 23:
                        name = "PKCS11";
                        break;
                    case 99:
                        name = "AUTO";
                        break;
                    default:
                        // Any other code, such as 24 or -1, throws EdiException, which the catch
                        // below turns into ClientException, so no name is returned.
                        throw new EdiException("The Enum value '" + kind + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }

            // Every non-throwing case assigns name, so it is always set when this line runs.
            return name;
        }

        /// <summary>
        /// Integer form: the kind is passed to the current object unchecked, so a number outside
        /// the table can be stored and will later make GetCoreStoreKindName throw.
        /// </summary>
        public virtual void SetCoreStoreKind(int kind)
        {
            try
            {
                this.core.Current().SetStoreKind(kind);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Name form: the name is matched against the same table as GetCoreStoreKindName and then
        /// passed on as its number.
        /// </summary>
        public virtual void SetCoreStoreKind(string kind)
        {
            try
            {
                // Null is rejected before ToUpper, which would otherwise throw
                // NullReferenceException and bypass the EdiException path.
                bool isNull = kind == null;
                if (isNull)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                // Matching goes through ToUpper, so "user" and "User" both select 0. Other
                // spellings, including ones with surrounding spaces, fall through to the default
                // case.
                switch (kind.ToUpper())
                {
                    case "USER":
                        // Each case calls the virtual int overload, so a subclass that overrides
                        // SetCoreStoreKind(int) also sees changes made by name.
                        this.SetCoreStoreKind(0);
                        break;
                    case "MACHINE":
                        this.SetCoreStoreKind(1);
                        break;
                    case "PFXFILE":
                        this.SetCoreStoreKind(2);
                        break;
                    case "PFXBLOB":
                        this.SetCoreStoreKind(3);
                        break;
                    case "JKSFILE":
                        this.SetCoreStoreKind(4);
                        break;
                    case "JKSBLOB":
                        this.SetCoreStoreKind(5);
                        break;
                    case "PEMKEY_FILE":
                        this.SetCoreStoreKind(6);
                        break;
                    case "PEMKEY_BLOB":
                        this.SetCoreStoreKind(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        this.SetCoreStoreKind(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        this.SetCoreStoreKind(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        this.SetCoreStoreKind(10);
                        break;
                    case "P7BFILE":
                        this.SetCoreStoreKind(11);
                        break;
                    case "P7BBLOB":
                        this.SetCoreStoreKind(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        this.SetCoreStoreKind(13);
                        break;
                    case "PPKFILE":
                        this.SetCoreStoreKind(14);
                        break;
                    case "PPKBLOB":
                        this.SetCoreStoreKind(15);
                        break;
                    case "XMLFILE":
                        this.SetCoreStoreKind(16);
                        break;
                    case "XMLBLOB":
                        this.SetCoreStoreKind(17);
                        break;
                    case "JWKFILE":
                        this.SetCoreStoreKind(18);
                        break;
                    case "JWKBLOB":
                        this.SetCoreStoreKind(19);
                        break;
                    case "SECURITY_KEY":
                        this.SetCoreStoreKind(20);
                        break;
                    case "BCFKSFILE":
                        this.SetCoreStoreKind(21);
                        break;
                    case "BCFKSBLOB":
                        this.SetCoreStoreKind(22);
                        break;
                    case "PKCS11":
                        this.SetCoreStoreKind(23);
                        break;
                    case "AUTO":
                        // AUTO maps to 99, outside the run from 0 to 23.
                        this.SetCoreStoreKind(99);
                        break;
                    default:
                        // The error message carries the caller's original spelling, not the
                        // upper-cased one.
                        throw new EdiException("The Enum string value '" + kind + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read from the current object without a check, like the other current-object getters.
        /// </summary>
        public virtual string GetCoreHome()
        {
            string value = this.core.Current().GetHome();
            return value;
        }

        public virtual void SetCoreHome(string home)
        {
            try
            {
                this.core.Current().SetHome(home);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// This string and the secret, token, salt and nonce strings below come straight from the
        /// current object; nothing here copies, converts or caches them.
        /// </summary>
        public virtual string GetCoreKey()
        {
            string value = this.core.Current().GetKey();
            return value;
        }

        public virtual string GetCoreSecret()
        {
            string value = this.core.Current().GetSecret();
            return value;
        }

        public virtual string GetCoreToken()
        {
            string value = this.core.Current().GetToken();
            return value;
        }

        public virtual string GetCoreSalt()
        {
            string value = this.core.Current().GetSalt();
            return value;
        }

        public virtual string GetCoreNonce()
        {
            string value = this.core.Current().GetNonce();
            return value;
        }

        /// <summary>
        /// The nonce is the only one of these five strings that this adapter can set.
        /// </summary>
        public virtual void SetCoreNonce(string nonce)
        {
            try
            {
                this.core.Current().SetNonce(nonce);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetCoreSize()
        {
            int value = this.core.Current().GetSize();
            return value;
        }

        /// <summary>
        /// The size is passed as given; any range check belongs to the current object.
        /// </summary>
        public virtual void SetCoreSize(int size)
        {
            try
            {
                this.core.Current().SetSize(size);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCoreDigest()
        {
            string value = this.core.Current().GetDigest();
            return value;
        }

        /// <summary>
        /// The lock state belongs to the core itself, not to Current(), so this works when there is
        /// no current object.
        /// </summary>
        public virtual bool IsCoreLocked()
        {
            bool value = this.core.IsLocked();
            return value;
        }

        /// <summary>
        /// Locking is set on the whole core; any effect on other calls is decided by the core.
        /// </summary>
        public virtual void SetCoreLocked(bool locked)
        {
            try
            {
                this.core.SetLocked(locked);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Layout also lives on the core. The constructor sets it to 3, which is reported as NONE.
        /// </summary>
        public virtual int GetCoreLayout()
        {
            int value = this.core.GetLayout();
            return value;
        }

        /// <summary>
        /// Turns the layout number into its name. If the core keeps the 3 set at construction, this
        /// returns NONE.
        /// </summary>
        public virtual string GetCoreLayoutName()
        {
            int layout;
            string name;
            try
            {
                layout = this.GetCoreLayout();
                int value = layout;
                switch (value)
                {
                    // Codes 0 to 3 map to AUTOMATIC, IMPLICIT, EXPLICIT and NONE, in step with
                    // SetCoreLayout(string).
                    case 0:
                        name = "AUTOMATIC";
                        break;
                    case 1:
                        name = "IMPLICIT";
                        break;
                    case 2:
                        name = "EXPLICIT";
                        break;
                    case 3:
                        name = "NONE";
                        break;
                    default:
                        // Any other number throws EdiException, which leaves as ClientException.
                        throw new EdiException("The Enum value '" + layout + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }

            return name;
        }

        /// <summary>
        /// Integer form, passed to the core unchecked; the constructor uses the same core call with
        /// 3.
        /// </summary>
        public virtual void SetCoreLayout(int layout)
        {
            try
            {
                this.core.SetLayout(layout);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Name form: for example, "explicit" is upper-cased to EXPLICIT and calls the virtual int
        /// overload with 2.
        /// </summary>
        public virtual void SetCoreLayout(string layout)
        {
            try
            {
                bool isNull = layout == null;
                if (isNull)
                {
                    // Null is rejected first, so ToUpper is never called on null.
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (layout.ToUpper())
                {
                    case "AUTOMATIC":
                        this.SetCoreLayout(0);
                        break;
                    case "IMPLICIT":
                        this.SetCoreLayout(1);
                        break;
                    case "EXPLICIT":
                        this.SetCoreLayout(2);
                        break;
                    case "NONE":
                        this.SetCoreLayout(3);
                        break;
                    default:
                        // Reports the caller's original spelling, such as "manual", in the
                        // message.
                        throw new EdiException("The Enum string value '" + layout + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Columns are addressed by integer position in core.Columns(), unlike items, which use an
        /// object key; out-of-range handling is up to that collection's indexer.
        /// </summary>
        public virtual int GetColumnWidth(int index)
        {
            int value = ((StoreColumn)this.core.Columns()[index]).GetWidth();
            return value;
        }

        public virtual bool IsColumnHidden(int index)
        {
            bool value = ((StoreColumn)this.core.Columns()[index]).IsHidden();
            return value;
        }

        public virtual string GetColumnTitle(int index)
        {
            string value = ((StoreColumn)this.core.Columns()[index]).GetTitle();
            return value;
        }

        /// <summary>
        /// The value comes from the column's GetDataType.
        /// </summary>
        public virtual string GetColumnType(int index)
        {
            string value = ((StoreColumn)this.core.Columns()[index]).GetDataType();
            return value;
        }

        public virtual string GetColumnFormat(int index)
        {
            string value = ((StoreColumn)this.core.Columns()[index]).GetFormat();
            return value;
        }

        /// <summary>
        /// Same positional lookup and cast to StoreColumn as the other column getters, with no try
        /// block.
        /// </summary>
        public virtual string GetColumnName(int index)
        {
            string value = ((StoreColumn)this.core.Columns()[index]).GetName();
            return value;
        }

        /// <summary>
        /// Entry operations pass their arguments straight to the core with no checks here; only
        /// EdiException is converted.
        /// </summary>
        public virtual void AddEntry(string name, string path, long size, string stamp, bool flag, int mode, string owner)
        {
            try
            {
                this.core.AddEntry(name, path, size, stamp, flag, mode, owner);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// All five arguments go to core.UpdateEntry in the same order.
        /// </summary>
        public virtual void UpdateEntry(string name, string path, string source, string target, int mode)
        {
            try
            {
                this.core.UpdateEntry(name, path, source, target, mode);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Unlike the other getters, this one is wrapped, so a failed lookup in the core arrives as
        /// ClientException.
        /// </summary>
        public virtual string GetEntryValue(string name)
        {
            try
            {
                return this.core.GetEntryValue(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Removal goes through the core by name; no listener is notified from here.
        /// </summary>
        public virtual void RemoveEntry(string name)
        {
            try
            {
                this.core.RemoveEntry(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Flush, CommitEntries and ResetEntries take no arguments and act on the core as a whole.
        /// </summary>
        public virtual void Flush()
        {
            try
            {
                this.core.Flush();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// OpenEntry and CloseEntry are separate calls, and no pairing is enforced here; any order
        /// rule belongs to the core.
        /// </summary>
        public virtual void OpenEntry(string name)
        {
            try
            {
                this.core.OpenEntry(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void CloseEntry(string name)
        {
            try
            {
                this.core.CloseEntry(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void ResetEntries()
        {
            try
            {
                this.core.ResetEntries();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The stream is cast to NativeStream before the core sees it; a null stream casts to null
        /// and is passed on as null.
        /// </summary>
        public virtual void ImportStream(string name, Stream stream)
        {
            try
            {
                // When stream is not a NativeStream, the cast fails before the core is called, and
                // because that exception is not an EdiException, it leaves unwrapped.
                this.core.ImportStream(name, (NativeStream)stream);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void ExportStream(string name, Stream stream)
        {
            try
            {
                // Same cast rule as ImportStream; the core writes to the stream it is given.
                this.core.ExportStream(name, (NativeStream)stream);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Commit is a separate step from Flush; this adapter calls neither of them for the caller.
        /// </summary>
        public virtual void CommitEntries()
        {
            try
            {
                this.core.CommitEntries();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Every Notify method follows one pattern: when a listener was given, pass all arguments
        /// unchanged to the matching IStoreEvents callback, and otherwise do nothing. Exceptions
        /// from the listener are not caught here.
        /// </summary>
        public virtual void NotifyAdd(string name, string path, string detail, string[] values)
        {
            // A null here means the adapter was created without a listener, because the field is
            // never reassigned.
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnAdd(name, path, detail, values);
            }
        }

        public virtual void NotifyDelete(string name)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnDelete(name);
            }
        }

        /// <summary>
        /// The flags array is passed by reference, so the listener receives the caller's own array
        /// instance.
        /// </summary>
        public virtual void NotifyToggle(string name, int code, bool[] flags)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnToggle(name, code, flags);
            }
        }

        public virtual void NotifyMove(string name, string source, string target, bool flag, int[] codes, string[] values)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnMove(name, source, target, flag, codes, values);
            }
        }

        public virtual void NotifyRename(string name, string newName, bool flag, int[] codes, string[] values)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnRename(name, newName, flag, codes, values);
            }
        }

        /// <summary>
        /// The eight arguments keep their order into OnReplace; nothing is checked or copied first.
        /// </summary>
        public virtual void NotifyReplace(string name, string source, string target, bool flag, string[] keys, string[] values, int[] codes, string[] details)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnReplace(name, source, target, flag, keys, values, codes, details);
            }
        }

        public virtual void NotifyReorder(string name, string path, bool flag, int[] codes, string[] values)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnReorder(name, path, flag, codes, values);
            }
        }

        public virtual void NotifyClear(string name)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnClear(name);
            }
        }

        public virtual void NotifyImport(string name, string path, int code, int count, string detail)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnImport(name, path, code, count, detail);
            }
        }

        public virtual void NotifyLink(string name, int code, string target)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnLink(name, code, target);
            }
        }

        public virtual void NotifyUnlink(string name, string path, bool flag, int[] codes, string[] values)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnUnlink(name, path, flag, codes, values);
            }
        }

        /// <summary>
        /// The size is forwarded as a long, alongside the keys, codes and values arrays, with no
        /// copying.
        /// </summary>
        public virtual void NotifySync(string name, string path, long size, bool flag, string[] keys, int[] codes, string[] values)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnSync(name, path, size, flag, keys, codes, values);
            }
        }

        public virtual void NotifyMerge(string name, string path, bool flag, string[] keys, int[] codes, string[] values)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnMerge(name, path, flag, keys, codes, values);
            }
        }

        public virtual void NotifySplit(string name, string path, bool flag, string[] keys, int[] codes, string[] values)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnSplit(name, path, flag, keys, codes, values);
            }
        }

        public virtual void NotifyCopy(string name, string source, string target, bool flag, int[] codes, string[] values)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnCopy(name, source, target, flag, codes, values);
            }
        }

        /// <summary>
        /// The three booleans keep their order into OnMark.
        /// </summary>
        public virtual void NotifyMark(string name, string path, long size, bool first, bool second, bool third, string[] keys, int[] codes, string[] values)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnMark(name, path, size, first, second, third, keys, codes, values);
            }
        }

        public virtual void NotifyAttach(string name, int code, string source, string target)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnAttach(name, code, source, target);
            }
        }

        public virtual void NotifyDetach(string name, int code, string target)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnDetach(name, code, target);
            }
        }

        /// <summary>
        /// The data array is forwarded without the Clone the setters use, so the listener receives
        /// the same array instance.
        /// </summary>
        public virtual void NotifyStash(string name, byte[] data, string source, string target, string detail, bool[] flags)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnStash(name, data, source, target, detail, flags);
            }
        }

        public virtual void NotifyUpdate(string name, string source, string target, int[] codes, string[] keys, string[] values, string[] details)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnUpdate(name, source, target, codes, keys, values, details);
            }
        }

        public virtual void NotifyPatch(string name, string value)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnPatch(name, value);
            }
        }

        public virtual void NotifyTouch(string name, string path, int code)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnTouch(name, path, code);
            }
        }

        /// <summary>
        /// Like NotifyStash, data reaches OnStore as the same array instance.
        /// </summary>
        public virtual void NotifyStore(string name, string path, int code, long size, byte[] data)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnStore(name, path, code, size, data);
            }
        }

        /// <summary>
        /// A second NotifyStash overload, chosen by argument types, that carries a path, a code and
        /// key and value arrays instead of a byte array and a detail; it forwards to the matching
        /// OnStash overload.
        /// </summary>
        public virtual void NotifyStash(string name, string path, int code, string source, string target, string[] keys, string[] values, bool[] flags)
        {
            bool noListener = this.storeEvents == null;
            if (!noListener)
            {
                this.storeEvents.OnStash(name, path, code, source, target, keys, values, flags);
            }
        }
    }
}
