/*
 * Keeps all parameter state in internal fields behind small Get and Set accessors, which the
 * public parameter class exposes as DbParameter properties. SetValue is where the logic lives: it
 * truncates byte arrays to an explicit size, infers the DbType unless the user has set one, wraps
 * streams and byte arrays in JDW, and records a byte array's length. GetSize then reports that
 * recorded length first, then any explicit size, and otherwise derives the size from the stored
 * value.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace dwo240f {
  /// <summary>
  /// RESTParameter
  /// </summary>
  public abstract class RESTParameterBase: DbParameter
  {
    internal System.Data.DbType _dbType;
    
    internal System.Data.ParameterDirection _direction;
    
    internal bool _isNullable;
    
    internal bool _sourceColumnNullMapping;

    /// <summary>
    /// Holds -1 until SetValue wraps a byte array, and SetValue resets it. When present, it takes
    /// priority over _size.
    /// </summary>
    internal int _actualSize;
    
    /// <summary>
    /// A value of -1 means no explicit size was given.
    /// </summary>
    internal int _size;

    internal string _parameterName;
    
    internal string _sourceColumn;

    internal System.Data.DataRowVersion _sourceVersion;

    internal object _value; // wrapped value
    
    internal bool _dbTypeSetByUser; // indicates if the DbType was explicitly set by user

    /// <summary>
    /// Only these two fields get values here; the subclass constructor sets the others.
    /// </summary>
    public RESTParameterBase() {
      _dbTypeSetByUser = false;
      _actualSize = -1;
    }
    
    internal System.Data.DbType GetDbType() {
		System.Data.DbType ret = _dbType;
	    return ret;
	}

    /// <summary>
    /// This overload marks the type as user-set. The two-argument form with false lets internal
    /// code assign a type that the next SetValue may replace.
    /// </summary>
    internal void SetDbType(System.Data.DbType value) {
    	SetDbType(value, true);
    }

    internal void SetDbType(System.Data.DbType value, bool userValue) {
    	_dbType = value;
    	_dbTypeSetByUser = userValue;
    }
    
    internal System.Data.ParameterDirection GetDirection() {
		System.Data.ParameterDirection ret = _direction;
	    return ret;
	}
	
    internal void SetDirection(System.Data.ParameterDirection value) {
    	_direction = value;
    }
    
    internal bool GetIsNullable() {
		bool ret = _isNullable;
	    return ret;
	}

    internal void SetIsNullable(bool value) {
    	_isNullable = value;
    }

    internal string GetParameterName() {
		string ret = _parameterName;
	    return ret;
	}
    
    internal void SetParameterName(string value) {
    	_parameterName = value;
    }
    
    /// <summary>
    /// Takes the first of these that applies. With no recorded length and _size -1, the string
    /// "abc" gives 3. A Stream longer than int.MaxValue gives 0, and null or other types also give
    /// 0. A wrapped 10-byte array reports 10 through _actualSize.
    /// </summary>
    internal int GetSize() {
      int result;
      if(_actualSize > -1) {
        result = _actualSize;
      } else {
        if(_size == -1) {
          if(_value is string) {
            result = ((string)_value).Length;
          } else if(_value is byte[]) {
            result = ((byte[])_value).Length;
          } else if(_value is Stream) {
            if(((Stream)_value).Length > int.MaxValue) {
              result = 0;
            } else result = (int)((Stream)_value).Length;
          } else {
            result = 0;
          }
        } else {
          result = _size;
        }
      }
      return result;
    }
    
    /// <summary>
    /// Leaves _actualSize unchanged, so after a byte array value, GetSize keeps returning that
    /// array's length until SetValue runs again.
    /// </summary>
    internal void SetSize(int value) {
    	_size = value;
    }
    
    internal string GetSourceColumn() {
		string ret = _sourceColumn;
	    return ret;
	}

    internal void SetSourceColumn(string value) {
    	_sourceColumn = value;
    }
    
    internal bool GetSourceColumnNullMapping() {
		bool ret = _sourceColumnNullMapping;
	    return ret;
	}
	
    internal void SetSourceColumnNullMapping(bool value) {
    	_sourceColumnNullMapping = value;
    }
    
    internal System.Data.DataRowVersion GetSourceVersion() {
		System.Data.DataRowVersion ret = _sourceVersion;
	    return ret;
	}

    internal void SetSourceVersion(System.Data.DataRowVersion value) {
    	_sourceVersion = value;
    }
    
    internal object GetValue() {
		object ret = _value;
	    return ret;
	}
    
    internal bool IsDbTypeSetByUser() {
		bool ret = _dbTypeSetByUser;
	    return ret;
	}
	
	/// <summary>
	/// Clears only the type and the user-set flag. The size is left unchanged.
	/// </summary>
	public override void ResetDbType() {
      // The current value keeps its wrapping, but the next SetValue will infer the type from its
      // value again.
      _dbType = System.Data.DbType.Object;
      _dbTypeSetByUser = false;
    }
	
    internal static bool IsParameterName(string name) {
      // Throws ArgumentNullException for both null and empty names. For example, "@id" returns
      // true and "id" returns false.
      if(string.IsNullOrEmpty(name)) {
        throw new ArgumentNullException("name");
      }
      return name.StartsWith("@");
    }
    
    internal string GetNameWithoutPrefix() {
      if(String.IsNullOrEmpty(ParameterName)) {
        return ParameterName;
      }
      if(ParameterName[0] == '@') {
        return ParameterName.Substring(1);
      }
      return ParameterName;
    }

    internal void SetValue(object value) {
      // Cleared first so that a length recorded for the previous value does not carry over to this
      // one.
      _actualSize = -1;
      // With an explicit size, a longer byte array is cut down into a new array. For example, with
      // _size 4, a 6-byte array keeps its first 4 bytes. A shorter array is kept as it is because
      // the new length equals its own length.
      if(_size != -1 && value != null && value is byte[]) {
        byte[] bytes = (byte[])value;
        if(bytes.Length != _size) {
          int length = _size < bytes.Length ? _size : bytes.Length;
          Array.Resize<byte>(ref bytes, length);
          value = bytes;
        }
      }
      _value = value;
      if(!_dbTypeSetByUser) {
        // Inference: null gives Object; Stream and byte array give Binary and are wrapped, and a
        // byte array also records its length. Any other value gets its type from IO.Q applied to
        // its runtime type.
        if(value == null) {
          this._dbType = DbType.Object;
        } else if(value is Stream) {
          _dbType = DbType.Binary;
          _value = new dwo240f.JDW((Stream)value);
        } else if(value is byte[]) {
          _dbType = DbType.Binary;
          _value = new dwo240f.JDW(new MemoryStream((byte[])value));
          _actualSize = ((byte[])value).Length;
        } else {
          _dbType = IO.Q(value.GetType());
        }
      } else {
        // With a user-set type, only Binary wraps its value. Other types store byte arrays and
        // streams unwrapped, and the type itself is never changed here.
        if(_dbType == DbType.Binary) {
          if(value is byte[]) {
            _value = new dwo240f.JDW(new MemoryStream((byte[])value));
            _actualSize = ((byte[])value).Length;
          } else if(value is Stream) {
            _value = new dwo240f.JDW((Stream)value);
          }
        }
      }
    }

  }
}
