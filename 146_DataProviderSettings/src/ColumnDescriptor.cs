/*
 * Holds a column's name, source and target types and two cultures, and applies defaults when they
 * are read. An unset current culture reads as CultureInfo.CurrentCulture and an unset fallback
 * culture as the invariant culture. IsRealDb reads the RealDB app setting once, compares it with
 * "TRUE" using nF, and keeps that answer for the life of the instance.
 */
using System;
using System.Globalization;

namespace DataProviderSettings
{
    internal class ColumnDescriptor
    {
        private Type mSourceType;
        private Type mTargetType;
        /// <summary>
        /// Null until IsRealDb first runs; holds the cached answer afterwards.
        /// </summary>
        private bool? mIsRealDb;
        private CultureInfo mCurrentCulture;
        private CultureInfo mFallbackCulture;
        private string mName = null;

        public string GetName()
        {
            string name = mName;
            return name;
        }

        public void SetName(string name)
        {
            mName = name;
        }

        public Type GetSourceType()
        {
            Type sourceType = mSourceType;
            return sourceType;
        }

        public Type GetTargetType()
        {
            Type targetType = mTargetType;
            return targetType;
        }

        public CultureInfo GetCurrentCulture()
        {
            CultureInfo culture = mCurrentCulture == null ? CultureInfo.CurrentCulture : mCurrentCulture;
            return culture;
        }

        public void SetCurrentCulture(CultureInfo culture)
        {
            mCurrentCulture = culture;
        }

        public CultureInfo GetFallbackCulture()
        {
            CultureInfo culture = mFallbackCulture == null ? CultureInfo.InvariantCulture : mFallbackCulture;
            return culture;
        }

        public void SetFallbackCulture(CultureInfo culture)
        {
            mFallbackCulture = culture;
        }

        public bool IsRealDb()
        {
            if (!mIsRealDb.HasValue)
            {
                mIsRealDb = KeywordHelper.nF(AppSettings.y("RealDB"), "TRUE");
            }
            bool isRealDb = mIsRealDb.Value;
            return isRealDb;
        }
    }
}
