/*
 * Holds execution settings: flags, a depth, a name, a timeout limit and a list of data types, each
 * with a fixed default. Only subclasses can change them, through the protected setters; the public
 * members are getters plus the timeout limit setter. The type list starts as Decimal and Integer
 * unless Configure supplies another list. DefaultSettings2 is the concrete form, and its Clone
 * returns a fresh default instance without copying any state.
 */
using System;

using ConnectionProperties;


namespace ConnectionProperties
{
    //configuration options
    internal abstract class ExecutionSettings
    {
        public ExecutionSettings() {
            // Field initializers run before this body, so the types list already exists here.
            types.Add(DataType.Decimal);
            types.Add(DataType.Integer);
        }


        public virtual ExecutionSettings Clone() {
            return null;
        }

        protected virtual void SetFlag(bool value) {
            plain = value;
        }

        protected virtual void Configure(bool enable, int depthValue, ElementList<DataType> typeList) {
            ConfigureWithName(enable, depthValue, typeList, null);
        }

        protected virtual void ConfigureWithName(bool enable, int depthValue, ElementList<DataType> typeList, string nameValue) {
            enabled = enable;
            // A zero or negative depth is stored as 0.
            depth = depthValue > 0 ? depthValue : 0;
            // A null list keeps the current one, including the Decimal and Integer seeded by the
            // constructor. The name is always overwritten, so Configure, which passes null, clears
            // it.
            if (typeList != null) { types = typeList; }
            name = nameValue;
        }

        protected virtual void SetHasDefault(bool value) {
            hasDefault = value;
        }

        public bool IsPlain() {
            return plain;
        }

        public bool IsEnabled() {
            return enabled;
        }

        public int GetDepth() {
            return depth;
        }

        public string GetName() {
            return name;
        }

        public ElementList<DataType> GetFlags() {
            return types;
        }


        public bool IsLocked() {
            return locked;
        }


        public void SetTimeoutLimit(int value)
        {
            // Only 1 to 149999 is accepted; any other value is ignored and the previous limit
            // stays. For example, 0 and 150000 both leave the limit unchanged.
            if (value > 0 && value < 150000) { timeoutLimit = value; }
        }

        public int GetTimeoutLimit()
        {
            return timeoutLimit;
        }


        public bool HasDefault()
        {
            return hasDefault;
        }

        public bool IsCached()
        {
            return cached;
        }

        public int GetPriority()
        {
            return priority;
        }

        public int GetIndex()
        {
            return index;
        }

        public bool IsDeferred()
        {
            return deferred;
        }

        public bool IsStrict()
        {
            return strict;
        }

        public bool IsReadOnly()
        {
            return readOnly;
        }

        public bool IsNullable()
        {
            return nullable;
        }

        public bool IsOptional()
        {
            return optional;
        }

        public bool IsVisible()
        {
            return visible;
        }



        private bool optional, visible;
        private bool plain = false;
        private int timeoutLimit = 150000;
        private bool enabled = false;
        private int depth = 0;
        private string name = null;
        private ElementList<DataType> types = new ElementList<DataType>();
        private bool locked = false;
        private bool hasDefault = true;
        private bool cached = false;
        private int priority = 10;
        private int index = -1;
        private bool deferred = false;
        private bool strict = false;
        private bool readOnly = false;
        private bool nullable = false;
        /// <summary>
        /// One shared default instance for the whole program.
        /// </summary>
        public static ExecutionSettings Default = new DefaultSettings2();
        public static int DefaultTimeout = 10;
    }


    internal sealed class DefaultSettings2 : ExecutionSettings
	{
        public override ExecutionSettings Clone()
        {
            return new DefaultSettings2();
        }
    }
}
