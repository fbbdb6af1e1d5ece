/*
 * Describes one hook parameter: its value and the related default, enable, minimum, maximum and
 * read values, its type, its access settings and the calls attached to it. The constructors take
 * every setting as text, normalise Boolean defaults, parse the enum-typed settings ignoring case,
 * and wrap any failure in a new exception. Value stands in the default whenever the stored value
 * contains "@". Enum parameters translate in both directions between enum names and numbers
 * according to the kind of enum table, and ToBitData turns the current value into a BitData sized
 * by the parameter type.
 */
using System;
using System.Collections.Generic;
using log4net;
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Common.IState;

namespace Intel.DAL.Services.DfxHooks
{
    [Serializable]
    public class DfxParameter : DalMarshalByRef
    {
        
        /// <summary>
        /// Used for a debug trace of each value-to-name translation.
        /// </summary>
        private static readonly ILog s_logger = LogManager.GetLogger(typeof (DfxParameter));
        
        private List<DfxCall> _oCalls = new List<DfxCall>();
        
        /// <summary>
        /// The backing values are public fields, and the properties below differ in whether they
        /// replace these objects or update them in place.
        /// </summary>
        public DfxValue _oValue;
        public DfxValue _oEnableValue;
        public DfxValue _oDefaultValue;
        public DfxValue _oMinValue;
        public DfxValue _oMaxValue;
        public DfxValue _oReadValue;
        public IStateNav _oIStateNav;

        EType _eType;
        /// <summary>
        /// Only the constructor that takes tags sets this; otherwise Tags returns null.
        /// </summary>
        private Dictionary<string, string> _tags;
        
        public string Name { get; set; }

        public EType Type
        {
            get
            {
                return _eType;
            }
            set
            {
                // The new type is pushed into each value object that is present. The checks go
                // through the public getters, so a value whose text is null is skipped because
                // Value then returns null.
                _eType = value;
                //To guarantee that Type and Value._type are the same
                if (Value != null)
                    _oValue.Type = value;
                if (DefaultValue != null)
                    _oDefaultValue.Type = value;
                if (EnableValue != null)
                    _oEnableValue.Type = value;
                if (MinValue != null)
                    _oMinValue.Type = value;
                if (MaxValue != null)
                    _oMaxValue.Type = value;
            }
        }

        public DfxValue Value {
            get
            {
                // A value containing "@" defers to the default: with value "@" and default "5",
                // Value returns the default object, and IsFixedParameter is false in that case.
                if (_oValue.GetValue() != null && _oValue.GetValue().Contains("@"))
                {
                    return this.DefaultValue;
                }
                else if (_oValue.GetValue() == null)
                {
                    return null;
                }
                else
                { 
                    return _oValue;
                }
            }
            set
            {
                // The setters of Value, DefaultValue, EnableValue and ReadValue update the
                // existing object through SetValue, so the backing field must already be set.
                _oValue.SetValue(value);
            }
        }

        public DfxValue DefaultValue
        {
            get
            {
                return _oDefaultValue.GetMe();
            }
            set
            {
                _oDefaultValue.SetValue(value);
            }
        }

        public DfxValue EnableValue
        {
            get
            {
                return _oEnableValue.GetMe();
            }
            set
            {
                _oEnableValue.SetValue(value);
            }
        }
        
        public DfxValue MinValue
        {
            get
            {
                return _oMinValue.GetMe();
            }
            set
            {
                // The MinValue and MaxValue setters replace the object reference instead of
                // calling SetValue.
                _oMinValue = value;
            }
        }

        public DfxValue MaxValue
        {
            get
            {
                return _oMaxValue.GetMe();
            }
            set
            {
                _oMaxValue = value;
            }
        }

        public DfxValue ReadValue
        {
            get
            {
                return _oReadValue.GetMe();
            }
            set
            {
                _oReadValue.SetValue(value);
            }
        }

        public int Sequence { get; set; }

        public string Description { get; set; }

        public EAccessType AccessType { get; set; }

        public EGlobalLoadPosition GlobalLoadPosition { get; set; }

        public bool IsEnableParameter { get; set; }

        public bool IsFixedParameter { get; set; }

        public int ProcParamPosition { get; set; }

        public Dictionary<string, string> Tags
        {
            get { return _tags; }
        }

        public List<DfxCall> Calls
        {
            get
            {
                return _oCalls;
            }
            set
            {
                _oCalls = value;
            }
        }

        public DfxParameter() { }
        public DfxParameter(string name, string type, string descr, string defval, string minVal, string maxVal, int sequence, string accessType, string enableVal, string globalPosition, string value, string readValue, int procParamPosition, Dictionary<string, string> tags)
        {
            InitializeDfxParameter(name, type, descr, defval, minVal, maxVal, sequence, accessType, enableVal, globalPosition, value, readValue, procParamPosition);
            _tags = tags;
        }

        public DfxParameter(string name, string type, string descr, string defval, string minVal, string maxVal, int sequence, string accessType, string enableVal, string globalPosition, string value, string readValue, int procParamPosition)
        {
            InitializeDfxParameter(name, type, descr, defval, minVal, maxVal, sequence, accessType, enableVal, globalPosition, value, readValue, procParamPosition);
        }

        private void InitializeDfxParameter(string name, string type, string descr, string defval, string minVal, string maxVal, int sequence, string accessType, string enableVal, string globalPosition, string value, string readValue, int procParamPosition)
        {
            try
            {
                // Boolean defaults accept 0 or 1, true or false in any case, or text containing
                // "x" read as hexadecimal; anything else throws.
                if (type == "Boolean")
                {
                    // A missing Boolean default counts as false.
                    if (defval == null)
                    {
                        defval = "0";
                    }

                    if (defval.Equals("0") || defval.ToLower() == "false" || defval.Equals("1") || defval.ToLower() == "true" || defval.Contains("x"))
                    {
                        // The seed of 100 means that, when no hex parsing happens, the bits checks
                        // below cannot match "1" or "0".
                        ulong bits = 100;
                        int radix = 16;
                        if (defval.Contains("x"))
                        {
                            radix = 16;
                            // Convert with base 16 accepts a leading "0x": "0x1" gives 1 and
                            // becomes "true", "0x0" becomes "false", and "0x2" is accepted but
                            // left as it is.
                            bits = System.Convert.ToUInt64(defval, radix);
                        }

                        // Only "1", "0" and hex results of 1 or 0 are rewritten; "TRUE" passes the
                        // check but keeps its original spelling.
                        if (defval.Equals("1") || bits.ToString().Equals("1"))
                        {
                            defval = "true";
                        }
                        if (defval.Equals("0") || bits.ToString().Equals("0"))
                        {
                            defval = "false";
                        }
                    }
                    else 
                        throw new Exception(" Default Bool value should be either true/false or 1/0");
                }
                Name = name ?? string.Empty;
                // These assignments rely on DfxValue's conversion from string. An empty enable,
                // minimum or maximum text leaves that field null.
                _oValue = (value ?? string.Empty);
                _oDefaultValue = (defval ?? string.Empty);
                _oEnableValue = (enableVal == "" ? null : enableVal);
                _oMinValue = (minVal == "" ? null : minVal);
                _oMaxValue = (maxVal == "" ? null : maxVal);
                _oReadValue = (readValue ?? string.Empty);
                // A parameter is an enable parameter whenever it has enable text, and it is fixed
                // when it has a value other than "@".
                IsEnableParameter = string.IsNullOrEmpty(enableVal) ? false : true;
                IsFixedParameter = value == "@" || string.IsNullOrEmpty(value) ? false : true;
                // Type is assigned after the value fields exist so that its setter can copy the
                // type into them.
                Type = (EType)Enum.Parse(typeof(EType), type, true);
                Sequence = sequence;
                Description = descr ?? string.Empty;
                AccessType = (EAccessType)Enum.Parse(typeof(EAccessType), accessType, true);
                // A missing global position is parsed as "empty".
                GlobalLoadPosition = (EGlobalLoadPosition)Enum.Parse(typeof(EGlobalLoadPosition), globalPosition ?? "empty", true);
                ProcParamPosition = procParamPosition;
            }
            catch (Exception e)
            {
                // Every failure, including errors from Enum.Parse, is rethrown as a plain
                // Exception whose message contains the original exception's text.
                throw new Exception("Problem " + e);
            }
        }

        public void AddCall(string name, string resourceN, string builder, string start, string length, string scope, string value)
        {
            _oCalls.Add(new DfxCall(name, resourceN, builder, start, length, scope, value));
        }

        public void AddCall(DfxCall call)
        {
            _oCalls.Add(call);
        }

        public void AddEnum(string type, SerializableDictionary<string, string> enums)
        {
            // Enum tables go to the value, the default and, when present, the enable value; the
            // minimum, maximum and read values get none.
            _oValue.SetEnums(type, enums);
            _oDefaultValue.SetEnums(type, enums);
            if(_oEnableValue != null)
                _oEnableValue.SetEnums(type, enums);
        }

        public List<string> GetEnums()
        {
            // This reads through Value, so when the stored value contains "@" the default's enum
            // table is used.
            return new List<string>(this.Value.Enums.Enums.Keys);
        }

        public void SetIStateNav(IStateNav stateNav)
        {
            _oIStateNav = stateNav;
        }

        public IStateNav GetIStateNav()
        {
            // The stored navigator is returned only while Type is IStateNav.
            if (Type == EType.IStateNav)
                return _oIStateNav;
            else
                return null;
        }

        public DfxValue TranslateEnumValue()
        {
            // The result starts at zero and stays zero when no branch finds a match.
            DfxValue returnedEnumValue = new DfxValue(0UL);
            if (Value.Enums.Type == EEnumType.BitPosition)
            {
                string strEnumVal = this.Value.Value;
                // Names are turned into bits here; an empty value, "0" or a hex number takes the
                // else branch instead.
                if (strEnumVal != "" & strEnumVal != "0" && ! strEnumVal.StartsWith("0x"))
                {
                    //To consider more than one enum value
                    string[] strVals = strEnumVal.Split('|');
                    if (strVals.Length > 1)
                    {
                        foreach (string strVal in strVals)
                        {
                            // Keys are looked up after spaces are removed and the text is
                            // lowercased, so "A | B" with a=0x1 and b=0x4 yields 0x5.
                            string index = strVal.Replace(" ", "").ToLower();
                            ulong bits = _ConvertToInt64((string)Value.Enums.Enums[index]);
                            returnedEnumValue = returnedEnumValue | bits;
                        }
                         
                    }
                    else
                    {
                        string index = strVals[0].Replace(" ", "").ToLower();
                        // A single name yields the table's own entry.
                        returnedEnumValue = Value.Enums.Enums[index];
                    }
                }
                else
                {
                    returnedEnumValue = 0;
                    if (strEnumVal.StartsWith("0x"))
                    {
                        // Entries are read as base 16 here. A hex value is kept only if it equals
                        // one entry or a sum of distinct entries: with entries 1, 2 and 4, 0x5 is
                        // kept and 0x8 gives 0.
                        var Values = new List<ulong>();
                        foreach (var value in Value.Enums.Enums.Values)
                        {
                            Values.Add(System.Convert.ToUInt64(value.Value, 16));
                        }

                        if (IsValueOrSumFound(System.Convert.ToUInt64(strEnumVal, 16), Values, 0, 0))
                        {
                            returnedEnumValue = System.Convert.ToUInt64(strEnumVal, 16);
                        }
                    }
                }
            }
            else if (Value.Enums.Type == EEnumType.Integer || Value.Enums.Type == EEnumType.Long)
            {
                // Integer and Long tables are looked up by the exact value text.
                string value = (string)Value;
                if (value != "" & value != "0")
                {
                    // If the lookup fails, the value itself is returned when it matches an entry
                    // with both read as hex; otherwise the result stays 0.
                    try
                    {
                        returnedEnumValue = Value.Enums.Enums[value];
                    }
                    catch
                    {
                        // Value might be hex
                        if (IsValueInEnums(value))
                            returnedEnumValue = Value;
                    }
                }
                else
                {
                    returnedEnumValue = 0;
                }
            }
            else if (Value.Enums.Type == EEnumType.BitData)
            {
                string value = (string)Value;
                if (value != "" & value != "0")
                {
                    // BitData tables are also looked up by exact text, and "" or "0" keeps the
                    // zero result.
                    returnedEnumValue = Value.Enums.Enums[value];
                }
            }
            else
                throw new Exception("Enum type is not supported");
            return returnedEnumValue;
        }

        public string TranslateValueToEnum(string value)//In case user passed BitData representation value
        {
            // The text is parsed as BitData and then translated as a DfxValue.
            return TranslateValueToEnum(new DfxValue(new Intel.DAL.Common.BinaryUtilities.BitData(value)));
        }

        public string TranslateValueToEnum(DfxValue value)
        {
            s_logger.Debug("TranslateValueToEnum( " + value.Value + ")");
            // Each branch compares the number with the table entries and returns the first
            // matching name; with no match, the value's BitData text is returned.
            BitData valBitData = (BitData) value;
            if (Value.Enums.Type == EEnumType.Integer)
            {
                uint val = ((DataStore) valBitData).ToUInt32();
                foreach (var enumKey in Value.Enums.Enums)
                {
                    // Entry values are read as decimal, or as hex when they start with "0x".
                    if (_ConvertToInt32(enumKey.Value.Value) == val)
                        return enumKey.Key;
                }
            }
            else if (Value.Enums.Type == EEnumType.Long)
            {
                ulong val = ((DataStore) valBitData).ToUInt64();
                foreach (var enumKey in Value.Enums.Enums)
                {
                    if (_ConvertToInt64(enumKey.Value.Value) == val)
                        return enumKey.Key;
                }
            }
            else if (Value.Enums.Type == EEnumType.BitPosition)
            {
                ulong val = ((DataStore) valBitData).ToUInt64();
                string enumVal = "";

                foreach (var enumKey in Value.Enums.Enums)
                {
                    ulong bits = _ConvertToInt64(enumKey.Value.Value);
                    // Zero maps only to an entry whose bits are zero. Other values collect every
                    // entry that shares a set bit, so 0x5 with a=1, b=4 and c=2 gives "a|b" in
                    // table order.
                    if (val == 0 && bits == 0)
                        return enumKey.Key;
                    else
                    {
                        if ((val & bits) != 0)
                        {
                            if (enumVal != "")
                                enumVal += "|";
                            enumVal += enumKey.Key;
                        }
                    }
                }
                if (enumVal != "")
                    return enumVal;
            }
            else if (Value.Enums.Type == EEnumType.BitData)
            {
                foreach (var enumKey in Value.Enums.Enums)
                {
                    // Each entry is rebuilt at the value's bit size so that the two text forms can
                    // be compared.
                    BitData val = new BitData(valBitData.BitSize, enumKey.Value.Value);
                    if (val.ToString() == valBitData.ToString())
                        return enumKey.Key;
                }
            }
            return valBitData.ToString();
        }

        public BitData ToBitData()
        {
            BitData bits;
            // The width follows the value's type: Boolean gives 1 bit, Integer 32 and Long 64,
            // BitData is cast as it is, and Enum goes through TranslateEnumValue.
            switch (this.Value.Type)
            {
                case EType.Boolean:
                    // Only "true", in any case, gives a set bit; every other text gives 0.
                    if (this.Value.GetValue().ToLower() == "true")
                    {
                        bits = new BitData(1, 1);
                    }
                    else
                    {
                        bits = new BitData(1, 0);
                    }
                    break;
                case EType.Integer:
                    uint intValue;
                    intValue = (uint)this.Value;
                    bits = new BitData(32, intValue);
                    break;
                case EType.Long:
                    ulong longValue;
                    longValue = (ulong)this.Value;
                    bits = new BitData(64, longValue);
                    break;
                case EType.BitData:
                    bits = (BitData)this.Value;
                    break;
                case EType.Enum:
                    bits = new BitData(this.TranslateEnumValue().Value);
                    break;
                default:
                    throw new Exception("The parameter type specified is not recognized");
            }
            return bits;
        }

        private static UInt32 _ConvertToInt32(string value)
        {
            // Text starting with "0x" is read as hexadecimal and other text as decimal, so both
            // "0x1F" and "31" give 31.
            value = value.ToLower();
            var nBase = 10;

            if(value.StartsWith("0x"))
            {
                value = value.Substring(2);
                nBase = 16;
            }
            if(nBase == 10)
                return System.Convert.ToUInt32(value);
            else
                return Convert.ToUInt32(value, nBase);

        }

        private static UInt64 _ConvertToInt64(string value)
        {
            // Follows the same rule as _ConvertToInt32 but returns a 64-bit result.
            value = value.ToLower();
            var nBase = 10;

            if (value.StartsWith("0x"))
            {
                value = value.Substring(2);
                nBase = 16;
            }
            if (nBase == 10)
                return System.Convert.ToUInt64(value);
            else
                return Convert.ToUInt64(value, nBase);
        }

        /// <summary>
        /// This is a recursive subset search: each value is used at most once, moving forward from
        /// startIndex, and a branch is followed only while its sum stays below goal.
        /// </summary>
        private bool IsValueOrSumFound(ulong goal, List<ulong> values, ulong currentSum, int startIndex)
        {
            for (int i = startIndex; i < values.Count; ++i)
            {
                ulong v = values[i];
                // Trace for goal 5 with values 1, 2 and 4: 1, then 1+2, then 1+2+4 overshoots, so
                // the search backs off to 1+4, which equals 5.
                if (currentSum + v == goal) return true;
                if (currentSum + v < goal &&
                    IsValueOrSumFound(goal, values, currentSum + v, i + 1))
                    return true;
            }
            return false;
        }


        private bool IsValueInEnums(string strValue)
        {
            foreach (var dval in this.Value.Enums.Enums.Values)
            {
                // Both texts are read as base 16, so a value of "10" matches an entry of 0x10.
                if (Convert.ToUInt64(dval.Value, 16).Equals(Convert.ToUInt64(strValue, 16)))
                    return true;
            }
            return false;
        }
    }
}
