/*
 * Declares delegate signatures and a descriptor struct nested in the partial class mUt, plus a
 * static switch whose check yields a fixed result. The delegates only define shapes for callbacks;
 * nothing here creates or invokes them.
 */
using System;
using System.Windows.Forms;
using System.Management;
using System.Security.Cryptography;
namespace dno200d
{
    // Class mUt
    internal partial class mUt
    {
        public delegate void ItemAction(mUt.aao item);
        public delegate void ValueSetter(mUt.iA target, int position, short value);
        public delegate byte[] ByteBufferFactory(int size);
        public delegate int ItemCounter(mUt.aao item);
        public delegate int RecordBatchProcessor(mUt.RecordDescriptor descriptor, int count, mUt.dZ[] records, long offset);
        public delegate byte[] ByteTransformer(mUt.iA target, byte[] data, uint flags, int length);
        public delegate byte[] ByteResizer(byte[] data, int length);
        public delegate void Callback();
        public delegate int IntProvider();
        public delegate void ItemNotifier(mUt.aao item);
        public delegate int ObjectComparer(object value, mUt.abe other);
        public delegate mUt.dZ RecordMapper(mUt.dZ record);
        /// <summary>
        /// Takes the record by ref, so a handler can change the caller's variable in place, while
        /// RecordMapper returns its result instead.
        /// </summary>
        public delegate void RecordUpdater(ref mUt.dZ record);

        /// <summary>
        /// Being a struct, a descriptor is copied on assignment, so editing a copy leaves the
        /// original unchanged.
        /// </summary>
        public struct RecordDescriptor
        {
            public mUt.nJ Kind;
            public int Index;
            public string Name;
        }
    }

    // Class FeatureSwitch
    internal static class FeatureSwitch
    {
        /// <summary>
        /// Returns false on every call, because the local is set to false and never reassigned.
        /// </summary>
        public static bool IsEnabled()
        {
            bool enabled;
            enabled = false;
            return enabled;
        }
    }
}
