/*
 * Holds per-use settings: a name, source and target types, a primary culture and a fallback
 * culture, each with a default, a RealDB driver flag read lazily, and a plain boolean flag.
 */
using System;
using System.Data.Common;
using System.Globalization;

namespace Archiving {
  internal class DataSettings {
    private Type sourceType;
    private Type targetType;
    private bool? realDb;
    private bool flag;
    private CultureInfo culture;
    private CultureInfo fallbackCulture;
    private string name = null;

    public string GetName() {
      return name;
    }

    public void SetName(string name) {
      this.name = name;
    }

    public Type GetSourceType() {
      return sourceType;
    }

    public Type GetTargetType() {
      return targetType;
    }

    /// <summary>
    /// Falls back to the current culture while no culture is set. Passing null to SetCulture
    /// restores that fallback.
    /// </summary>
    public CultureInfo GetCulture() {
      if (culture != null) {
        return culture;
      }
      return CultureInfo.CurrentCulture;
    }

    public void SetCulture(CultureInfo culture) {
      this.culture = culture;
    }

    /// <summary>
    /// Uses the invariant culture when no fallback culture has been set.
    /// </summary>
    public CultureInfo GetFallbackCulture() {
      if (fallbackCulture != null) {
        return fallbackCulture;
      }
      return CultureInfo.InvariantCulture;
    }

    public void SetFallbackCulture(CultureInfo culture) {
      fallbackCulture = culture;
    }

    /// <summary>
    /// Computed from the RealDB driver property on the first call and cached in the nullable field,
    /// so later changes to that property are not picked up.
    /// </summary>
    public bool IsRealDb() {
      if (!realDb.HasValue) {
        realDb = StringUtil.ContainsItem(DriverSettings.GetDriverProperty("RealDB"), "TRUE");
      }
      return realDb.Value;
    }

    public void SetFlag(bool value) {
      flag = value;
    }

    public bool GetFlag() {
      return flag;
    }
  }
}
