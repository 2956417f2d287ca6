/*
 * Base for checkers that decide whether a string value fits a named Edm type. Subclasses implement
 * IsValidValue. The base stores descriptive settings (type name, base type, kind, entity type,
 * parent set, reference value and a key flag), which are set through SetInfo, SetTypeName and
 * SetIsKey and read back through the getters. It also offers helpers that recognise the date and
 * time type names and Edm.Boolean.
 */
using System;
using Compression;

namespace Compression
{
    internal abstract class EdmTypeCheckerBase
    {
        private string typeName;

        private string baseType;

        private string kind;

        private string entityType;

        private string parentSet;

        private string refValue;

        private bool isKey;

        /// <summary>
        /// The five date and time type names that IsDateType passes to StringUtil.Vi together with
        /// the name to test.
        /// </summary>
        private readonly string[] dateTypeNames = new string[5]
        {
            "Edm.Date",
            "Edm.DateTime",
            "Edm.DateTimeOffset",
            "Edm.Time",
            "Edm.TimeOfDay"
        };

        public abstract bool IsValidValue(string typeName, string value);

        /// <summary>
        /// Stores five values at once; typeName and isKey are set only through their own setters.
        /// </summary>
        public void SetInfo(string baseType, string kind, string entityType, string parentSet, string refValue)
        {
            this.baseType = baseType;
            this.kind = kind;
            this.entityType = entityType;
            this.parentSet = parentSet;
            this.refValue = refValue;
        }

        public string GetTypeName()
        {
            string result = typeName;
            return result;
        }

        public void SetTypeName(string name)
        {
            typeName = name;
        }

        public string GetBaseType()
        {
            string result = baseType;
            return result;
        }

        public string GetKind()
        {
            string result = kind;
            return result;
        }

        public string GetEntityType()
        {
            string result = entityType;
            return result;
        }

        public string GetParentSet()
        {
            string result = parentSet;
            return result;
        }

        public string GetRefValue()
        {
            string result = refValue;
            return result;
        }

        public bool GetIsKey()
        {
            bool result = isKey;
            return result;
        }

        /// <summary>
        /// Virtual so a subclass can change how a flag is inverted; the base simply returns the
        /// opposite value.
        /// </summary>
        public virtual bool Negate(bool value)
        {
            bool result = !value;
            return result;
        }

        public void SetIsKey(bool value)
        {
            isKey = value;
        }

        public bool IsDateType(string name)
        {
            bool result = StringUtil.Vi(dateTypeNames, name, false);
            return result;
        }

        public bool IsBooleanType(string name)
        {
            // Exact, case-sensitive comparison; a null name throws NullReferenceException.
            bool result = name.Equals("Edm.Boolean");
            return result;
        }
    }
}
