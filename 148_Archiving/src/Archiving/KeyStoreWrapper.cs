/*
 * Wraps one ServerBase object behind named get and set methods for store settings, for keyed items
 * and for a current key entry, and forwards event calls to an optional IAuthCallbacks handler. The
 * constructor creates the core and gives it a fixed set of initial settings. After that, callers
 * may read or change settings, add or select entries and call Open, Load, Save or Close in
 * whatever order they need. Setters and actions catch EdiException and rethrow it as
 * ClientException, while most plain getters call the core with no wrapping. Dispose releases the
 * core and must come last, since every other member except the Write* forwarders goes through the
 * core.
 */
using System;

namespace Archiving {

	/// <summary>
	/// Implements two interfaces with the same simple name, one from the global namespace and one
	/// from Archiving, plus IDisposable. All state sits in the two fields below.
	/// </summary>
	internal class KeyStoreWrapper : global::IKeyStore, IKeyStore, IDisposable
	{


        /// <summary>
        /// Same as passing a null handler: the Write* forwarders will then do nothing.
        /// </summary>
        public KeyStoreWrapper() : this((IAuthCallbacks) null) {}

        /// <summary>
        /// Passes a null owner, so the main constructor hands this wrapper itself to ServerBase as
        /// the owner.
        /// </summary>
        public KeyStoreWrapper(IAuthCallbacks handler) : this(handler, null) {}

        /// <summary>
        /// The single backing object that every property and action reads or writes. It stays null
        /// if ServerBase construction fails, and it is set back to null by Dispose.
        /// </summary>
        private ServerBase core = null;
        /// <summary>
        /// Optional receiver for the Write* forwarders. Each forwarder checks it for null, so a
        /// null handler turns them into no-ops.
        /// </summary>
        private IAuthCallbacks callbacks = null;

        /// <summary>
        /// Main constructor. ServerBase is given this wrapper as its first argument, so the core
        /// holds a reference back to this instance from the start.
        /// </summary>
        public KeyStoreWrapper(IAuthCallbacks handler, object owner)
       {
           // Set before the try block, so the handler is kept even when creating or configuring
           // the core fails.
           callbacks = handler;
           // An EdiException from the ServerBase constructor or from any of the initial setters is
           // caught and dropped, so construction always completes. If the ServerBase constructor
           // threw, core remains null. If a later setter threw, the settings after it are not
           // applied.
           try {
               // A null owner is replaced by this wrapper, so ServerBase never receives a null
               // second argument from this constructor.
               core = new ServerBase(this, owner == null ? ((object) this) : owner);
               // These calls match the public setters without their exception wrapping:
               // Buffer(empty array), Position(0), ChunkSize(2048), Synchronized(false),
               // Retries(0), AutoFlush(false), ValidateOnWrite(true), ReadMode(0),
               // Compressed(false), PlatformMode(0) and PaddingMode(3). Logging and Name are not
               // set here.
               core.I(new byte[0]);
               core.P(0);
               core.H(2048);
               core.t(false);
               core.dhW(0);
               core.dWh(false);
               core.wu(true);
               core.ddz(0);
               core.dda(false);
               core.su(0);
               core.sD(3);

          } catch (EdiException) {

          }
       }



        /// <summary>
        /// Disposes the core once and clears the field, so a second Dispose is a no-op. Any other
        /// member used after this dereferences a null core.
        /// </summary>
        public void Dispose() {
           if (core != null) {
               core.Dispose();
               core = null;
          }
       }

		/// <summary>
		/// Reads core.n(). The matching setter below goes through a different path.
		/// </summary>
		public virtual int Offset() {
            int offset = core.n();
            return offset;
		}

		/// <summary>
		/// The call is made through the ITimeoutSettings interface and not on ServerBase directly.
		/// It binds to that interface's P member, which need not be the same member Position(int)
		/// calls.
		/// </summary>
		public virtual void Offset(int offset) {
            try {
                ((ITimeoutSettings) core).P(offset);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Item accessors share one lookup: the object key indexes the collection from core.Sj(),
		/// and the element is cast to ConnectionBase. An element of another type throws
		/// InvalidCastException. Getters do this outside any try, so their errors are not wrapped.
		/// </summary>
		public virtual bool ItemFlag(object item) {
            bool value = ((ConnectionBase) core.Sj()[item]).JU();
            return value;
		}

		/// <summary>
		/// Same lookup as the getter, but an EdiException raised by the element is rethrown as
		/// ClientException.
		/// </summary>
		public virtual void ItemFlag(object item, bool value) {
            try {
                ((ConnectionBase) core.Sj()[item]).dWW(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Read-only. No setter for this value exists in this class.
		/// </summary>
		public virtual int ItemCount(object item) {
            int value = ((ConnectionBase) core.Sj()[item]).pp();
            return value;
		}

		public virtual bool ItemEnabled(object item) {
            bool value = ((ConnectionBase) core.Sj()[item]).po();
            return value;
		}

		public virtual void ItemEnabled(object item, bool value) {
            try {
                ((ConnectionBase) core.Sj()[item]).dWd(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Read-only item name. The item is still addressed by the object key, not by this name.
		/// </summary>
		public virtual string ItemName(object item) {
            string value = ((ConnectionBase) core.Sj()[item]).ddg();
            return value;
		}

		/// <summary>
		/// The caller's array is cloned before it is stored, so later edits to that array do not
		/// reach the item. A null array is passed on as null.
		/// </summary>
		public virtual void ItemData(object item, byte[] value) {
            try {
                ((ConnectionBase) core.Sj()[item]).wH(((byte[]) (value == null ? value : value.Clone())));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The array, offset and length go to ByteConverter.BQ, and its result is stored. Nothing
		/// here clones the array or checks the range.
		/// </summary>
		public virtual void ItemData(object item, byte[] value, int offset, int length) {
            try {
                ((ConnectionBase) core.Sj()[item]).wH(ByteConverter.BQ(value, offset, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The string is turned into bytes by ByteConverter.sQ and stored the same way as the byte
		/// array overloads.
		/// </summary>
		public virtual void ItemData(object item, string value) {
            try {
                ((ConnectionBase) core.Sj()[item]).wH(ByteConverter.sQ(value));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Returns whatever array the item gives back. Unlike the setters, this wrapper makes no
		/// copy.
		/// </summary>
		public virtual byte[] ItemData(object item) {
            byte[] value = ((ConnectionBase) core.Sj()[item]).Jw();
            return value;
		}

		/// <summary>
		/// Same three setter forms as ItemData (cloned array, array range through BQ, string
		/// through sQ), but they store through wJ instead of wH.
		/// </summary>
		public virtual void ItemPayload(object item, byte[] value) {
            try {
                ((ConnectionBase) core.Sj()[item]).wJ(((byte[]) (value == null ? value : value.Clone())));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		public virtual void ItemPayload(object item, byte[] value, int offset, int length) {
            try {
                ((ConnectionBase) core.Sj()[item]).wJ(ByteConverter.BQ(value, offset, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		public virtual void ItemPayload(object item, string value) {
            try {
                ((ConnectionBase) core.Sj()[item]).wJ(ByteConverter.sQ(value));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The element needs a second cast, to NativeBaseClient, so an item that is a
		/// ConnectionBase but not a NativeBaseClient throws InvalidCastException here. The setter
		/// uses ConnectionBase.O only.
		/// </summary>
		public virtual int ItemNumber(object item) {
            int value = ((NativeBaseClient) ((ConnectionBase) core.Sj()[item])).t();
            return value;
		}

		public virtual void ItemNumber(object item, int value) {
            try {
                ((ConnectionBase) core.Sj()[item]).O(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		public virtual string ItemDescription(object item) {
            string value = ((ConnectionBase) core.Sj()[item]).ddk();
            return value;
		}

		/// <summary>
		/// The getter reads Js() and the setter writes through wy, so these are separate core
		/// members.
		/// </summary>
		public virtual int ItemSize(object item) {
            int value = ((ConnectionBase) core.Sj()[item]).Js();
            return value;
		}

		public virtual void ItemSize(object item, int value) {
            try {
                ((ConnectionBase) core.Sj()[item]).wy(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Read-only flag. No setter exists in this class.
		/// </summary>
		public virtual bool ItemLocked(object item) {
            bool value = ((ConnectionBase) core.Sj()[item]).pv();
            return value;
		}

		/// <summary>
		/// The getter reads JH() and the setter writes wI().
		/// </summary>
		public virtual int ItemLimit(object item) {
            int value = ((ConnectionBase) core.Sj()[item]).JH();
            return value;
		}

		public virtual void ItemLimit(object item, int value) {
            try {
                ((ConnectionBase) core.Sj()[item]).wI(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Read-only. Neither this value nor ItemIndex can be set through the wrapper.
		/// </summary>
		public virtual string ItemTag(object item) {
            string value = ((ConnectionBase) core.Sj()[item]).pF();
            return value;
		}

		public virtual int ItemIndex(object item) {
            int value = ((ConnectionBase) core.Sj()[item]).Un();
            return value;
		}

		/// <summary>
		/// The getter reads pM() and the setter writes sR().
		/// </summary>
		public virtual bool ItemVisible(object item) {
            bool value = ((ConnectionBase) core.Sj()[item]).pM();
            return value;
		}

		public virtual void ItemVisible(object item, bool value) {
            try {
                ((ConnectionBase) core.Sj()[item]).sR(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The getter reads pd() and the setter writes ddE().
		/// </summary>
		public virtual int ItemPriority(object item) {
            int value = ((ConnectionBase) core.Sj()[item]).pd();
            return value;
		}

		public virtual void ItemPriority(object item, int value) {
            try {
                ((ConnectionBase) core.Sj()[item]).ddE(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The stream is cast to NativeStream inside the try. A Stream of another type throws
		/// InvalidCastException, which is not wrapped because only EdiException is caught. A null
		/// stream passes the cast and reaches the item as null.
		/// </summary>
		public virtual void ItemStream(object item, System.IO.Stream stream) {
            try {
                ((ConnectionBase) core.Sj()[item]).dgx(((NativeStream) stream));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Returns the item's array as given, with no copy made here.
		/// </summary>
		public virtual byte[] ItemContent(object item) {
            byte[] value = ((ConnectionBase) core.Sj()[item]).ddh();
            return value;
		}

		/// <summary>
		/// Same setter pattern as ItemData: a cloned array (null passes through), an array range
		/// through ByteConverter.BQ, or a string through ByteConverter.sQ, all stored through U.
		/// </summary>
		public virtual void ItemContent(object item, byte[] value) {
            try {
                ((ConnectionBase) core.Sj()[item]).U(((byte[]) (value == null ? value : value.Clone())));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		public virtual void ItemContent(object item, byte[] value, int offset, int length) {
            try {
                ((ConnectionBase) core.Sj()[item]).U(ByteConverter.BQ(value, offset, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		public virtual void ItemContent(object item, string value) {
            try {
                ((ConnectionBase) core.Sj()[item]).U(ByteConverter.sQ(value));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Buffer reads core.H() with no arguments. The constructor starts it as an empty array.
		/// </summary>
		public virtual byte[] Buffer() {
            byte[] data = core.H();
            return data;
		}

		/// <summary>
		/// Unlike the item and current-entry setters, the wrapper hands the caller's array to the
		/// core without cloning it.
		/// </summary>
		public virtual void Buffer(byte[] data) {
            try {
                core.I(data);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The range goes through ByteConverter.BQ first. The result replaces the buffer, the same
		/// as in Buffer(byte[]).
		/// </summary>
		public virtual void Buffer(byte[] data, int offset, int length) {
            try {
                core.I(ByteConverter.BQ(data, offset, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The text and a value read from core.ov() go to TextCodec2.V. The resulting bytes replace
		/// the buffer, so the outcome depends on the core's state at the moment of the call.
		/// </summary>
		public virtual void BufferText(string text) {
            try {
                core.I(TextCodec2.V(text, core.ov()));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Reads core.P(). The constructor sets it to 0 through the same core member used by the
		/// setter below.
		/// </summary>
		public virtual int Position() {
            int position = core.P();
            return position;
		}

		public virtual void Position(int position) {
            try {
                core.P(position);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The getter reads core.V() but the setter writes core.H(int). The constructor passes 2048
		/// to that setter.
		/// </summary>
		public virtual int ChunkSize() {
            int size = core.V();
            return size;
		}

		public virtual void ChunkSize(int size) {
            try {
                core.H(size);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The getter and setter both go through core.t. The constructor starts the value as false.
		/// </summary>
		public virtual bool Synchronized() {
            bool value = core.t();
            return value;
		}

		public virtual void Synchronized(bool value) {
            try {
                core.t(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The getter reads core.c() and the setter writes core.dhW(). The constructor sets 0.
		/// </summary>
		public virtual int Retries() {
            int count = core.c();
            return count;
		}

		public virtual void Retries(int count) {
            try {
                core.dhW(count);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The getter reads pz() and the setter writes dWh(). The constructor sets false.
		/// </summary>
		public virtual bool AutoFlush() {
            bool value = core.pz();
            return value;
		}

		public virtual void AutoFlush(bool value) {
            try {
                core.dWh(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The getter reads Jb() and the setter writes wu(). This is the only boolean the
		/// constructor sets to true.
		/// </summary>
		public virtual bool ValidateOnWrite() {
            bool value = core.Jb();
            return value;
		}

		public virtual void ValidateOnWrite(bool value) {
            try {
                core.wu(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The getter reads core.I() and the setter writes dhm(). The constructor never sets this
		/// value, so its start value comes from ServerBase.
		/// </summary>
		public virtual bool Logging() {
            bool value = core.I();
            return value;
		}

		public virtual void Logging(bool value) {
            try {
                core.dhm(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The getter reads pY() and the setter writes ddv(). The constructor does not set a name.
		/// </summary>
		public virtual string Name() {
            string name = core.pY();
            return name;
		}

		public virtual void Name(string name) {
            try {
                core.ddv(name);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The getter reads pa() and the setter writes ddz(). The constructor sets mode 0.
		/// </summary>
		public virtual int ReadMode() {
            int mode = core.pa();
            return mode;
		}

		public virtual void ReadMode(int mode) {
            try {
                core.ddz(mode);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The getter reads pC() and the setter writes dda(). The constructor sets false.
		/// </summary>
		public virtual bool Compressed() {
            bool value = core.pC();
            return value;
		}

		public virtual void Compressed(bool value) {
            try {
                core.dda(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Every AddItem overload builds a new KeyMaterial from its arguments and hands it to
		/// core.sQ. This overload uses the parameterless KeyMaterial constructor.
		/// </summary>
		public virtual void AddItem() {
            try {
                core.sQ(new KeyMaterial());
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The source string goes to KeyMaterial unchanged.
		/// </summary>
		public virtual void AddItem(string source) {
            try {
                core.sQ(new KeyMaterial(source));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The source array is cloned first, so the new KeyMaterial never shares the caller's
		/// array. A null array passes as null.
		/// </summary>
		public virtual void AddItem(byte[] source) {
            try {
                core.sQ(new KeyMaterial(((byte[]) (source == null ? source : source.Clone()))));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Store type, store, password and subject go straight to KeyMaterial. The int store type
		/// uses the same numbering that CurrentKeyStorageTypeName decodes.
		/// </summary>
		public virtual void AddItem(int storeType, string store, string password, string subject) {
            try {
                core.sQ(new KeyMaterial(storeType, store, password, subject));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Same as the overload above with an extra options string.
		/// </summary>
		public virtual void AddItem(int storeType, string store, string password, string subject, string options) {
            try {
                core.sQ(new KeyMaterial(storeType, store, password, subject, options));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Only the byte-array subject is cloned. The strings are passed as they are.
		/// </summary>
		public virtual void AddItem(int storeType, string store, string password, byte[] subject) {
            try {
                core.sQ(new KeyMaterial(storeType, store, password, ((byte[]) (subject == null ? subject : subject.Clone()))));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The byte-array store is cloned before KeyMaterial receives it.
		/// </summary>
		public virtual void AddItem(int storeType, byte[] store, string password, string subject) {
            try {
                core.sQ(new KeyMaterial(storeType, ((byte[]) (store == null ? store : store.Clone())), password, subject));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Clones the store array and passes the options string along.
		/// </summary>
		public virtual void AddItem(int storeType, byte[] store, string password, string subject, string options) {
            try {
                core.sQ(new KeyMaterial(storeType, ((byte[]) (store == null ? store : store.Clone())), password, subject, options));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Both arrays are cloned independently, and either may be null.
		/// </summary>
		public virtual void AddItem(int storeType, byte[] store, string password, byte[] subject) {
            try {
                core.sQ(new KeyMaterial(storeType, ((byte[]) (store == null ? store : store.Clone())), password, ((byte[]) (subject == null ? subject : subject.Clone()))));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// True when core.UJ() returns null. Every Current* member dereferences UJ() without
		/// checking, so call them only when this returns false, or they throw
		/// NullReferenceException.
		/// </summary>
		public virtual bool IsEmpty() {
            try {
                return core.UJ() == null;
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Current* getters read straight from the entry returned by core.UJ(), with no exception
		/// wrapping.
		/// </summary>
		public virtual string CurrentName() {
            string value = core.UJ().dWW();
            return value;
		}

		public virtual byte[] CurrentData() {
            byte[] data = core.UJ().ddu();
            return data;
		}

		/// <summary>
		/// Cloned array (null passes through), stored on the current entry through K.
		/// </summary>
		public virtual void CurrentData(byte[] data) {
            try {
                core.UJ().K(((byte[]) (data == null ? data : data.Clone())));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The range goes through ByteConverter.BQ before being stored with K.
		/// </summary>
		public virtual void CurrentData(byte[] data, int offset, int length) {
            try {
                core.UJ().K(ByteConverter.BQ(data, offset, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The string goes through ByteConverter.sQ before being stored with K.
		/// </summary>
		public virtual void CurrentData(string data) {
            try {
                core.UJ().K(ByteConverter.sQ(data));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Read-only. No setter for the label exists here.
		/// </summary>
		public virtual string CurrentLabel() {
            string value = core.UJ().dWi();
            return value;
		}

		public virtual string CurrentTitle() {
            string value = core.UJ().dWm();
            return value;
		}

		/// <summary>
		/// Stores the title through the entry's y member. It fails with NullReferenceException if
		/// no entry is current.
		/// </summary>
		public virtual void CurrentTitle(string value) {
            try {
                core.UJ().y(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// This getter and the ones down to CurrentKeyLength have no setter, except
        /// CurrentSignatureAlgorithm, which has one.
        /// </summary>
        public virtual string CurrentCommonName() {
            string value = core.UJ().dih();
            return value;
		}

        public virtual string CurrentOrganization() {
            string value = core.UJ().dik();
            return value;
		}

        public virtual string CurrentCountry() {
            string value = core.UJ().diR();
            return value;
		}

        public virtual string CurrentEmail() {
            string value = core.UJ().dWR();
            return value;
		}

        public virtual string CurrentSerialNumber() {
            string value = core.UJ().dWB();
            return value;
		}

        /// <summary>
        /// Read-only flag taken from the current entry's dWS().
        /// </summary>
        public virtual bool CurrentHasPrivateKey() {
            bool value = core.UJ().dWS();
            return value;
		}

        public virtual string CurrentThumbprint() {
            string value = core.UJ().dWl();
            return value;
		}

        public virtual string CurrentKeyAlgorithm() {
            string value = core.UJ().dWN();
            return value;
		}

        public virtual string CurrentSignatureAlgorithm() {
            string value = core.UJ().dWx();
            return value;
		}

		/// <summary>
		/// Writes through the entry's j member. An EdiException becomes ClientException.
		/// </summary>
		public virtual void CurrentSignatureAlgorithm(string value) {
            try {
                core.UJ().j(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual int CurrentKeyLength() {
            int value = core.UJ().dWY();
            return value;
		}

        public virtual string CurrentIssuerName() {
            string value = core.UJ().dWa();
            return value;
		}

        public virtual string CurrentSubjectName() {
            string value = core.UJ().dWF();
            return value;
		}

        /// <summary>
        /// The getter reads ddS(), while the three setters below store through H.
        /// </summary>
        public virtual byte[] CurrentRawData() {
            byte[] data = core.UJ().ddS();
            return data;
		}

		/// <summary>
		/// Clones the caller's array before storing it. Null is passed through.
		/// </summary>
		public virtual void CurrentRawData(byte[] data) {
            try {
                core.UJ().H(((byte[]) (data == null ? data : data.Clone())));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The range goes through ByteConverter.BQ and is stored with H.
		/// </summary>
		public virtual void CurrentRawData(byte[] data, int offset, int length) {
            try {
                core.UJ().H(ByteConverter.BQ(data, offset, length));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The string goes through ByteConverter.sQ and is stored with H.
		/// </summary>
		public virtual void CurrentRawData(string data) {
            try {
                core.UJ().H(ByteConverter.sQ(data));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual string CurrentFriendlyName() {
            string value = core.UJ().ddB();
            return value;
		}

		/// <summary>
		/// Stores the friendly name through the entry's X member.
		/// </summary>
		public virtual void CurrentFriendlyName(string value) {
            try {
                core.UJ().X(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the raw int code. CurrentKeyStorageTypeName turns it into text.
        /// </summary>
        public virtual int CurrentKeyStorageType() {
            int type = core.UJ().ddN();
            return type;
		}

        /// <summary>
        /// Maps the int code to its name. For example, 2 gives "PFXFILE" and 99 gives "AUTO". Codes
        /// 24 to 98, negatives and anything above 99 reach the default case. If no entry is
        /// current, the NullReferenceException from CurrentKeyStorageType is not caught here.
        /// </summary>
        public virtual string CurrentKeyStorageTypeName() {
            try {
                int type = CurrentKeyStorageType();
                string name;
                switch (type) {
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
                        // This EdiException is caught just below and comes out as a
                        // ClientException that carries the rejected value.
                        throw new EdiException("The Enum value '" + type + "' is invalid.");
                }
                return name;
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// Stores the raw code without checking its range, so a value the name getter rejects can
		/// still be written.
		/// </summary>
		public virtual void CurrentKeyStorageType(int type) {
            try {
                core.UJ().n(type);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The reverse of CurrentKeyStorageTypeName: each name maps back to the code that the
		/// getter decodes to it, so the two methods stay in step only if both switches are changed
		/// together.
		/// </summary>
		public virtual void CurrentKeyStorageTypeName(string name) {
            try {
                bool present = !(name==null);
                if (present) {
                    // The name is upper-cased before matching, so for example "pfxfile" and
                    // "PfxFile" both select code 2.
                    switch (name.ToUpper()) {
                        case "USER":
                            this.CurrentKeyStorageType(0);
                            break;
                        case "MACHINE":
                            this.CurrentKeyStorageType(1);
                            break;
                        case "PFXFILE":
                            this.CurrentKeyStorageType(2);
                            break;
                        case "PFXBLOB":
                            this.CurrentKeyStorageType(3);
                            break;
                        case "JKSFILE":
                            this.CurrentKeyStorageType(4);
                            break;
                        case "JKSBLOB":
                            this.CurrentKeyStorageType(5);
                            break;
                        case "PEMKEY_FILE":
                            this.CurrentKeyStorageType(6);
                            break;
                        case "PEMKEY_BLOB":
                            this.CurrentKeyStorageType(7);
                            break;
                        case "PUBLIC_KEY_FILE":
                            this.CurrentKeyStorageType(8);
                            break;
                        case "PUBLIC_KEY_BLOB":
                            this.CurrentKeyStorageType(9);
                            break;
                        case "SSHPUBLIC_KEY_BLOB":
                            this.CurrentKeyStorageType(10);
                            break;
                        case "P7BFILE":
                            this.CurrentKeyStorageType(11);
                            break;
                        case "P7BBLOB":
                            this.CurrentKeyStorageType(12);
                            break;
                        case "SSHPUBLIC_KEY_FILE":
                            this.CurrentKeyStorageType(13);
                            break;
                        case "PPKFILE":
                            this.CurrentKeyStorageType(14);
                            break;
                        case "PPKBLOB":
                            this.CurrentKeyStorageType(15);
                            break;
                        case "XMLFILE":
                            this.CurrentKeyStorageType(16);
                            break;
                        case "XMLBLOB":
                            this.CurrentKeyStorageType(17);
                            break;
                        case "JWKFILE":
                            this.CurrentKeyStorageType(18);
                            break;
                        case "JWKBLOB":
                            this.CurrentKeyStorageType(19);
                            break;
                        case "SECURITY_KEY":
                            this.CurrentKeyStorageType(20);
                            break;
                        case "BCFKSFILE":
                            this.CurrentKeyStorageType(21);
                            break;
                        case "BCFKSBLOB":
                            this.CurrentKeyStorageType(22);
                            break;
                        case "PKCS11":
                            this.CurrentKeyStorageType(23);
                            break;
                        case "AUTO":
                            this.CurrentKeyStorageType(99);
                            break;
                        default:
                            throw new EdiException("The Enum string value '" + name + "' is invalid.");
                    }
                }
                else {
                    // A null name is rejected with its own message, wrapped into ClientException
                    // by the catch below.
                    throw new EdiException("The Enum string value can't be null.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the password held by the current entry. The setter writes through U.
        /// </summary>
        public virtual string CurrentPassword() {
            string value = core.UJ().dWh();
            return value;
		}

		public virtual void CurrentPassword(string value) {
            try {
                core.UJ().U(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only PEM text of the current entry. This getter and the next three have no setters.
        /// </summary>
        public virtual string CurrentPrivateKeyPem() {
            string value = core.UJ().dda();
            return value;
		}

        public virtual string CurrentPublicKeyPem() {
            string value = core.UJ().dWo();
            return value;
		}

        public virtual string CurrentCertificateChain() {
            string value = core.UJ().dWp();
            return value;
		}

        public virtual string CurrentProvider() {
            string value = core.UJ().dWv();
            return value;
		}

        public virtual string CurrentPath() {
            string value = core.UJ().dWz();
            return value;
		}

		/// <summary>
		/// Stores the path through the entry's b member.
		/// </summary>
		public virtual void CurrentPath(string value) {
            try {
                core.UJ().b(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        public virtual int CurrentIterationCount() {
            int value = core.UJ().dim();
            return value;
		}

		/// <summary>
		/// Stores the count through the entry's nV member without checking its range.
		/// </summary>
		public virtual void CurrentIterationCount(int value) {
            try {
                core.UJ().nV(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only alias of the current entry.
        /// </summary>
        public virtual string CurrentAlias() {
            string value = core.UJ().did();
            return value;
		}

        /// <summary>
        /// Reads from the core itself and not from the current entry, so it works even when
        /// IsEmpty() is true.
        /// </summary>
        public virtual bool IsNonExportable() {
            bool value = core.pI();
            return value;
		}

		public virtual void IsNonExportable(bool value) {
            try {
                core.sa(value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Returns the raw mode code. The constructor wrote 0 through the same core member the
		/// setter uses.
		/// </summary>
		public virtual int PlatformMode() {
            int mode = core.Uw();
            return mode;
		}

		/// <summary>
		/// Maps 0 to "AUTOMATIC", 1 to "PLATFORM" and 2 to "INTERNAL". Any other code becomes a
		/// ClientException.
		/// </summary>
		public virtual string PlatformModeName() {
            try {
                int mode = PlatformMode();
                string name;
                switch (mode) {
                    case 0:
                        name = "AUTOMATIC";
                        break;
                    case 1:
                        name = "PLATFORM";
                        break;
                    case 2:
                        name = "INTERNAL";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
                return name;
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
		}

		public virtual void PlatformMode(int mode) {
            try {
                core.su(mode);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Case-insensitive reverse of PlatformModeName. For example, "internal" selects 2, and
		/// null or an unknown name becomes a ClientException.
		/// </summary>
		public virtual void PlatformModeName(string name) {
            try {
                bool present = !(name==null);
                if (present) {
                    switch (name.ToUpper()) {
                        case "AUTOMATIC":
                            PlatformMode(0);
                            break;
                        case "PLATFORM":
                            PlatformMode(1);
                            break;
                        case "INTERNAL":
                            PlatformMode(2);
                            break;
                        default:
                            throw new EdiException("The Enum string value '" + name + "' is invalid.");
                    }
                }
                else {
                    throw new EdiException("The Enum string value can't be null.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Reads core.py(). The setter writes through sD, which the constructor called with 3.
		/// </summary>
		public virtual int PaddingMode() {
            int mode = core.py();
            return mode;
		}

		/// <summary>
		/// Maps 0 to "AUTOMATIC", 1 to "IMPLICIT", 2 to "EXPLICIT" and 3 to "NONE". Other codes are
		/// rejected.
		/// </summary>
		public virtual string PaddingModeName() {
            try {
                int mode = PaddingMode();
                string name;
                switch (mode) {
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
                        throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
                return name;
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
		}

		public virtual void PaddingMode(int mode) {
            try {
                core.sD(mode);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Case-insensitive reverse of PaddingModeName. For example, "none" selects 3.
		/// </summary>
		public virtual void PaddingModeName(string name) {
            try {
                bool present = !(name==null);
                if (present) {
                    switch (name.ToUpper()) {
                        case "AUTOMATIC":
                            this.PaddingMode(0);
                            break;
                        case "IMPLICIT":
                            this.PaddingMode(1);
                            break;
                        case "EXPLICIT":
                            this.PaddingMode(2);
                            break;
                        case "NONE":
                            this.PaddingMode(3);
                            break;
                        default:
                            throw new EdiException("The Enum string value '" + name + "' is invalid.");
                    }
                }
                else {
                    throw new EdiException("The Enum string value can't be null.");
                }
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Passes the name and value to the core's two-argument I, cast to object so that overload
		/// is chosen over any other.
		/// </summary>
		public virtual void SetNamedInt(string name, int value) {
            try {
                core.I((object) name, value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Returns the core's string for that name. EdiException is wrapped here, unlike the plain
		/// getters.
		/// </summary>
		public virtual string ReadNamedString(string name) {
            try {
                return core.ddB(name);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Calls core.M. DeleteItem below calls a different core member, core.X(object), so the two
		/// are not interchangeable.
		/// </summary>
		public virtual void RemoveItem(string name) {
            try {
                core.M(name);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Calls core.ph() with no arguments. Any change to entries or settings is made inside the
		/// core.
		/// </summary>
		public virtual void Clear() {
            try {
                core.ph();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Passes the name to core.s. Current* members read whatever core.UJ() returns after this.
		/// </summary>
		public virtual void SelectByName(string name) {
            try {
                core.s(name);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		public virtual void DeleteItem(string name) {
            try {
                core.X((object) name);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Calls core.n with the name. The parameterless core.n() is the Offset getter, so the
		/// argument decides which member runs.
		/// </summary>
		public virtual void OpenNamed(string name) {
            try {
                core.n(name);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Calls core.pR(). Errors come back as ClientException.
		/// </summary>
		public virtual void Refresh() {
            try {
                core.pR();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Hands the caller's array to the core without cloning it, unlike the item setters.
		/// </summary>
		public virtual void SetNamedBytes(string name, byte[] data) {
            try {
                core.H((object) name, data);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Passes the name and array on to core.c(object, byte[]). The parameterless core.c() is
		/// the Retries getter.
		/// </summary>
		public virtual void AppendNamedBytes(string name, byte[] data) {
            try {
                core.c((object) name, data);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Passes the name and text to core.f.
		/// </summary>
		public virtual void SetNamedText(string name, string text) {
            try {
                core.f((object) name, text);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Passes the name and text to core.G.
		/// </summary>
		public virtual void AppendNamedText(string name, string text) {
            try {
                core.G(name, text);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Passes the name and value to core.D.
		/// </summary>
		public virtual void SetNamedValue(string name, string value) {
            try {
                core.D((object) name, value);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// The stream is cast to NativeStream inside the try, so another Stream type throws an
		/// unwrapped InvalidCastException.
		/// </summary>
		public virtual void SetNamedStream(string name, System.IO.Stream stream) {
            try {
                core.e(name, ((NativeStream) stream));
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Calls core.j(). An EdiException becomes ClientException.
		/// </summary>
		public virtual void Open() {
            try {
                core.j();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Calls core.X() with no arguments, which is a different member from the X(object) used by
		/// DeleteItem.
		/// </summary>
		public virtual void Close() {
            try {
                core.X();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Passes the path to core.r. Errors are wrapped like the other actions.
		/// </summary>
		public virtual void Load(string path) {
            try {
                core.r(path);
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Calls core.L() with no path. Errors are wrapped like the other actions.
		/// </summary>
		public virtual void Save() {
            try {
                core.L();
            } catch (EdiException ex) {
                throw new ClientException(ex);
            }
        }

		/// <summary>
		/// Each Write* method forwards its arguments unchanged to one member of callbacks. With no
		/// handler the call is silently dropped, and nothing is wrapped, so exceptions from the
		/// handler reach the caller as they are.
		/// </summary>
		public virtual void WriteRecord(string name, int code, string text) {
		if (callbacks != null) {
			callbacks.x(name, code, text);
		}
		}

		public virtual void WriteFlags(string name, int code, bool[] flags) {
		if (callbacks != null) {
			callbacks.Y(name, code, flags);
		}
		}

		public virtual void WriteBytes(string name, byte[] data, bool flag) {
		if (callbacks != null) {
			callbacks.a(name, data, flag);
		}
		}

		public virtual void WriteInfo(string name, int code, string text) {
		if (callbacks != null) {
			callbacks.F(name, code, text);
		}
		}

		public virtual void WriteValue(string name, int code, string text) {
		if (callbacks != null) {
			callbacks.o(name, code, text);
		}
		}

		public virtual void WriteMarker(string text) {
		if (callbacks != null) {
			callbacks.hJ(text);
		}
		}

		/// <summary>
		/// Passes the array and flag array on by reference, with no clone.
		/// </summary>
		public virtual void WriteEntry(string name, byte[] data, string first, string second, string third, bool[] flags) {
		if (callbacks != null) {
			callbacks.i(name, data, first, second, third, flags);
		}
		}


		/// <summary>
		/// All four arrays are passed on as they are, so the handler sees the caller's own arrays.
		/// </summary>
		public virtual void WriteList(string name, string first, string second, int[] codes, string[] names, string[] values, string[] extras) {
		if (callbacks != null) {
			callbacks.W(name, first, second, codes, names, values, extras);
		}
		}

		/// <summary>
		/// Last forwarder. It follows the same null check on callbacks.
		/// </summary>
		public virtual void WriteText(string name, string text) {
		if (callbacks != null) {
			callbacks.dB(name, text);
		}
		}
	}
}
