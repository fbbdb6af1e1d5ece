using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters.Binary;
using Intel.DAL.Services.TargetTopology;
using System.Runtime.Serialization;
using Intel.DAL.Common.BinaryUtilities;
using System.Xml.Serialization;
using log4net;
using System.Runtime.Serialization.Formatters;
using Intel.DAL.Common.IState;
using System.Runtime.Remoting.Messaging;


namespace Intel.DAL.Services.DfxHooks
{
    #region DfxService objects
    /// <summary>
    /// This object holds the description, access type and the value of the hook.
    /// </summary>
    [Serializable]
    public class DfxValue : DalMarshalByRef
    {
        private string _oValue = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="DfxValue"/> class.
        /// </summary>
        /// <param name="valueStr">The value STR.</param>
        public DfxValue(string valueStr)
        {
            _oValue = valueStr;
            this.Type = EType.String;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DfxValue"/> class.
        /// </summary>
        public DfxValue()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DfxValue"/> class.
        /// </summary>
        /// <param name="valueBool">if set to <c>true</c> [value bool].</param>
        public DfxValue(bool valueBool)
        {
            _oValue = valueBool.ToString();
            this.Type = EType.Boolean;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DfxValue"/> class.
        /// </summary>
        /// <param name="valueUInt">The value U int.</param>
        public DfxValue(uint valueUInt)
        {
            _oValue = valueUInt.ToString();
            this.Type = EType.Integer;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DfxValue"/> class.
        /// </summary>
        /// <param name="valueULong">The value U long.</param>
        public DfxValue(ulong valueULong)
        {
            _oValue = valueULong.ToString();
            this.Type = EType.Long;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DfxValue"/> class.
        /// </summary>
        /// <param name="valueBitData">A BitData value.</param>
        public DfxValue(BitData valueBitData)
        {
            _oValue = valueBitData.ToHex();
            this.Type = EType.BitData;
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value
        {
            get
            {
                return _oValue;
            }
            set
            {
                _oValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public EType Type { get; set; }


        private DfxParameterEnum _eEnums;

        /// <summary>
        /// Gets or sets thhe enums.
        /// </summary>
        /// <value>The enums.</value>
        public DfxParameterEnum Enums
        {
            get
            {
                return _eEnums;
            }
            set
            {
                _eEnums = value;
            }
        }


        /// <summary>
        /// Gets the value.
        /// </summary>
        public string GetValue()
        {
            return _oValue;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal void SetValue(DfxValue value)
        {
            // When this value is null, it takes the incoming text first. The type-specific
            // handling below then decides the final text.
            if (_oValue == null)
            {
                _oValue = (string)value;
            }

            if (this.Type == EType.Boolean)
            {
                // Accepted boolean inputs are "true"/"false" (any case), "1"/"0", or any text
                // containing "x", which is parsed as hex. Anything else throws.
                if (value.Value.ToLower() == "true" || value.Value == "1" || value.Value.Contains("x") || value.Value.ToLower() == "false" || value.Value == "0")
                {
                    // 100 is a sentinel that is neither 1 nor 0. It keeps the numeric checks below
                    // from matching when the input was not hex.
                    UInt64 dwValue = 100;
                    int nBase = 10;

                    if (value.Value.Contains("x"))
                    {
                        nBase = 16;
                        // "0x1" gives 1, which is stored as "true". "0x0" gives 0, which is stored
                        // as "false". Other hex values such as "0x5" fall through and are stored
                        // unchanged. A text containing "x" that is not valid hex throws
                        // FormatException.
                        dwValue = Convert.ToUInt64(value.Value, nBase);
                    }

                    if (value.Value == "1" || value.Value.ToLower() == "true" || dwValue.ToString().Equals("1"))
                    {
                        _oValue = "true";
                    }
                    else if (value.Value == "0" || value.Value.ToLower() == "false" || dwValue.ToString().Equals("0"))
                    {

                        _oValue = "false";
                    }
                    else
                    {
                        _oValue = value.Value;
                    }
                }
                else
                {
                    throw new Exception(" Bool value should be either assigned true/false or 1/0");
                }
            }
            else if (this.Type == EType.Enum)
            {
                if (_eEnums.Type == EEnumType.BitPosition)
                {
                    // For bit-position enums, several flags may be given as "a|b|c". Each part,
                    // with spaces removed, must be a known key, an empty string, or "0".
                    String[] strVals = ((string)value).Split('|');
                    if (strVals.Length > 1)
                    {
                        foreach (var oStrVal in strVals)
                        {
                            String strStripped = oStrVal.Replace(" ", "");
                            // text with zero is also valid.
                            if (strStripped != "" & strStripped != "0" && !_eEnums.Enums.ContainsKey(strStripped))
                            {
                                throw new Exception(
                                    String.Format("The key={0} provided as a value for the enum type parameter was not found as a valid option!!!, please don't play with me..",
                                                  oStrVal));
                            }
                        }
                        // Stores the original text with its spaces and order intact, not the
                        // stripped parts.
                        _oValue = value.Value;
                    }
                    else
                    {
                        // Lookup uses the lower-cased text. The Enums dictionary built in
                        // DfxParameterEnum ignores case anyway, so this matches any casing.
                        if (!this.Enums.Enums.ContainsKey(value.GetValue().ToLower()))
                        {
                            if (_eEnums.Type == EEnumType.Integer       // work-around: values may be passed in hex
                                || _eEnums.Type == EEnumType.Long
                                || _eEnums.Type == EEnumType.Boolean
                                || _eEnums.Type == EEnumType.BitPosition)
                            {
                                if (value.Value.Contains("x"))
                                {
                                    // Rewrites the caller's DfxValue in place: a hex text becomes
                                    // its decimal form, for example "0x10" becomes "16". The
                                    // caller sees that change after the call.
                                    value.Value = Convert.ToUInt64(value.Value, 16).ToString();
                                }
                            }
                            // GetMnemonic returns the key whose stored value equals the incoming
                            // text. An empty result means no key has that value.
                            if (_eEnums.GetMnemonic(value) == "")
                            {
                                if (_eEnums.Type == EEnumType.BitPosition)      // work-around: values may be passed as a numeric bit mask
                                {
                                    try
                                    {
                                        // A number is treated as a bit mask and turned into the
                                        // '|'-joined names of every enum entry whose mask overlaps
                                        // it. For example, with a=1, b=2 and c=4, an input of 5
                                        // gives "a|c".
                                        var iVal = _ConvertToInt64(value.Value);
                                        String strVal = "";
                                        foreach (KeyValuePair<String, DfxValue> kVp in _eEnums.Enums)
                                        {
                                            var iMask = _ConvertToInt64(kVp.Value);
                                            if ((iVal & iMask) != 0)
                                            {
                                                if (strVal != "") strVal += "|";
                                                strVal += kVp.Key;
                                            }
                                        }
                                        // An input that overlaps no entry, such as 0, yields an
                                        // empty string rather than an error.
                                        _oValue = strVal;
                                    }
                                    catch (Exception)
                                    {

                                        // Any parse failure of the input or of an enum value is
                                        // reported as an unknown key. The original exception is
                                        // not carried along.
                                        throw new Exception(String.Format("The key={0} provided as a value for the enum type parameter was not found as a valid option!!!, please don't play with me..", value.GetValue()));
                                    }
                                }
                                else
                                {
                                    throw new Exception(String.Format("The key={0} provided as a value for the enum type parameter was not found as a valid option!!!, please don't play with me..", value.GetValue()));
                                }
                            }
                            else
                            {
                                _oValue = _eEnums.GetMnemonic(value);
                            }
                        }
                        else
                        {
                            _oValue = value.Value;
                        }
                    }
                }
                else
                {
                    // This path is identical to the single-name case above but is used for every
                    // non-bit-position enum type.
                    if (!this.Enums.Enums.ContainsKey(value.GetValue().ToLower()))
                    {
                        if (_eEnums.Type == EEnumType.Integer                       // work-around: values may be passed in hex
                         || _eEnums.Type == EEnumType.Long
                         || _eEnums.Type == EEnumType.Boolean
                         || _eEnums.Type == EEnumType.BitPosition)
                        {
                            if (value.Value.Contains("x"))
                            {
                                value.Value = Convert.ToUInt64(value.Value, 16).ToString();
                            }
                        }
                        if (_eEnums.GetMnemonic(value) == "")
                        {
                            if (_eEnums.Type == EEnumType.BitPosition)      // work-around: values may be passed as a numeric bit mask
                            {
                                try
                                {
                                    var iVal = _ConvertToInt64(value.Value);
                                    String strVal = "";
                                    foreach (KeyValuePair<String, DfxValue> kVp in _eEnums.Enums)
                                    {
                                        var iMask = _ConvertToInt64(kVp.Value);
                                        if ((iVal & iMask) != 0)
                                        {
                                            if (strVal != "") strVal += "|";
                                            strVal += kVp.Key;
                                        }
                                    }
                                    _oValue = strVal;
                                }
                                catch (Exception)
                                {

                                    throw new Exception(String.Format("The key={0} provided as a value for the enum type parameter was not found as a valid option!!!, please don't play with me..", value.GetValue()));
                                }
                            }
                            else
                            {
                                throw new Exception(String.Format("The key={0} provided as a value for the enum type parameter was not found as a valid option!!!, please don't play with me..", value.GetValue()));
                            }
                        }
                        else
                        {
                            _oValue = _eEnums.GetMnemonic(value);
                        }
                    }
                    else
                    {
                        _oValue = value.Value;
                    }
                }
            }
            else
            {
                _oValue = value.Value;
            }
        }

        /// <summary>
        /// Gets me.
        /// </summary>
        internal DfxValue GetMe()
        {
            if (_oValue != null)
            {
                return this;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Equalses the specified o DFX value.
        /// </summary>
        /// <param name="oDfxValue">The o DFX value.</param>
        public bool Equals(DfxValue oDfxValue)
        {
            // Enum values are compared by their translated numeric text, so two different names
            // with the same number are equal. Other types compare their text ignoring case. A null
            // argument throws NullReferenceException.
            if (this.Type == EType.Enum)
            {
                if (TranslateValue() == oDfxValue.TranslateValue())
                    return true;
            }
            else if (GetValue().ToLower() == oDfxValue.GetValue().ToLower())
                return true;
            return false;
        }

        /// <summary>
        /// Sets the enums of the same type
        /// </summary>
        /// <param name="strEnumType">unsigned int</param>
        /// <param name="dictionaryValue">serializable list of kvp</param>
        internal void SetEnums(string strEnumType, SerializableDictionary<String, String> dictionaryValue)
        {
            // The dictionary values are the numeric texts and the keys are the names. The current
            // value may arrive as either a name or a number.
            this.Type = EType.Enum;
            EEnumType type = (EEnumType)Enum.Parse(typeof(EEnumType), strEnumType);
            _eEnums = new DfxParameterEnum(type, dictionaryValue);


            String strLookupValue = "";
            // An empty current value is left empty and needs no validation.
            if (_oValue == "")
                return;
            // Validation is skipped for values containing "@", for values that are already a key,
            // and for "0". The "@" skip also means the value is not converted to a name.
            if (_oValue != null && !_oValue.Contains("@") && !dictionaryValue.TryGetValue(_oValue, out strLookupValue) && _oValue != "0")
            {
                // TryGetValue sets the out value to null on a miss, so this check is always true
                // whenever the outer condition holds.
                if (strLookupValue == null)
                {
                    if (_oValue.Contains("|"))  // featured work-around..
                    {
                        var stringSplit = _oValue.Split('|');
                        foreach (var strVal in stringSplit)
                        {
                            // This membership check is case-insensitive only if the passed
                            // dictionary was built that way. No trimming is done, unlike in
                            // SetValue.
                            if (!dictionaryValue.ContainsKey(strVal))
                            {
                                throw new Exception(string.Format("The enum keys does not include \"{0}\" which is the current value of the parameter, this is not valid...", strVal));
                            }
                        }
                    }
                    else if (!dictionaryValue.ContainsValue(_oValue.ToLower()))
                    {
                        throw new Exception(string.Format("The enum values does not include \"{0}\" which is the current value of the parameter, this is not valid...", Value));
                    }
                }
                
                // A numeric value is replaced by the first key whose value matches ignoring case.
                // For example, with {"on":"1"}, "1" becomes "on".
                foreach (KeyValuePair<string, string> kvp in dictionaryValue)
                {
                    if (kvp.Value.ToLower() == _oValue.ToLower())
                    {
                        _oValue = kvp.Key;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Translates the value.
        /// </summary>
        public string TranslateValue()
        {
            if (this.Type == EType.Enum)
            {
                // "a|b" translates to the OR of the entry values. With a=1 and b=4 it gives "5".
                // A part that is not a key throws KeyNotFoundException, and a non-decimal value
                // throws FormatException.
                if (_oValue.Contains("|"))
                {
                    var stringArray = _oValue.Split('|');
                    ulong lValue = 0;
                    foreach (var strVal in stringArray)
                    {
                        lValue |= ulong.Parse((string)_eEnums.Enums[strVal.Trim()]);
                    }
                    return lValue.ToString();
                }
                else
                    return (string)_eEnums.Enums[_oValue.Trim()];
            }
            else
            {
                throw new Exception("You requested to translate a non enum value!!!");
            }
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="DfxValue"/> to <see cref="System.String"/>.
        /// </summary>
        /// <param name="dfxParameter">The DFX parameter.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static implicit operator String(DfxValue dfxParameter)
        {
            if (dfxParameter != null)
                return dfxParameter.Value;
            else
                return null;
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="DfxValue"/> to <see cref="System.Boolean"/>.
        /// </summary>
        /// <param name="dfxParameter">The DFX parameter.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static implicit operator Boolean(DfxValue dfxParameter)
        {
            if (dfxParameter != null)
                if (dfxParameter.Type == EType.Boolean)
                {
                    // Only "true"/"false" (any case), "1" and "0" convert. Hex text accepted by
                    // SetValue other than those, for example "0x5" kept as is, throws here.
                    if (dfxParameter.Value.ToLower() == "false" | dfxParameter.Value == "0")
                        return false;
                    else if (dfxParameter.Value.ToLower() == "true" | dfxParameter.Value == "1")
                        return true;
                    else
                        throw new Exception("Not a valid boolean value");
                }
                else
                    throw new Exception("The type of the parameter is not bool...");
            else
                throw new Exception("Can't assign Null to a boolean value");
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="DfxValue"/> to <see cref="System.UInt32"/>.
        /// </summary>
        /// <param name="dfxParameter">The DFX parameter.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        /// <exception cref="System.Exception">
        /// The type of the parameter is not uint...
        /// or
        /// Can't assign Null to a uint value
        /// </exception>
        public static implicit operator UInt32(DfxValue dfxParameter)
        {
            if (dfxParameter != null)
            {
                if (dfxParameter.Type == EType.Integer)
                {
                    int nBase = 10;
                    string strPValue = dfxParameter.Value;
                    // Any "x" marks hex, and everything after the first 'x' is parsed as base 16.
                    // For example, "0x1F" gives 31. An out-of-range text throws OverflowException.
                    if (dfxParameter.Value.Contains("x"))
                    {
                        nBase = 16;
                        strPValue = dfxParameter.Value.Substring(dfxParameter.Value.IndexOf('x') + 1);
                    }
                    if (nBase == 10)
                    {
                        return Convert.ToUInt32(strPValue);
                    }
                    else
                    {
                        return Convert.ToUInt32(strPValue, nBase);
                    }
                }
                else
                    throw new Exception("The type of the parameter is not uint...");
            }
            else
                throw new Exception("Can't assign Null to a uint value");
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="DfxValue"/> to <see cref="UInt64"/>.
        /// </summary>
        /// <param name="dfxParameter">The DFX parameter.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        /// <exception cref="System.Exception">
        /// The type of the parameter is not long...
        /// or
        /// Can't assign Null to a long value
        /// </exception>
        public static implicit operator UInt64(DfxValue dfxParameter)
        {
            if (dfxParameter != null)
            {
                if (dfxParameter.Type == EType.Long)
                {
                    int nBase = 10;
                    string strPValue = dfxParameter.Value;
                    if (dfxParameter.Value.Contains("x"))
                    {
                        nBase = 16;
                        strPValue = dfxParameter.Value.Substring(dfxParameter.Value.IndexOf('x') + 1);
                    }
                    if (nBase == 10)
                    {
                        return Convert.ToUInt64(strPValue);
                    }
                    else
                    {
                        return Convert.ToUInt64(strPValue, nBase);
                    }
                }
                else
                    throw new Exception("The type of the parameter is not long...");
            }
            else
                throw new Exception("Can't assign Null to a long value");
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="DfxValue"/> to <see cref="BitData"/>.
        /// </summary>
        /// <param name="dfxParameter">The DFX parameter.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator BitData(DfxValue dfxParameter)
        {
            if (dfxParameter != null)
            {
                if (dfxParameter.Type == EType.BitData)
                {
                    return new BitData(dfxParameter.Value);
                }
                else
                {
                    throw new Exception("The type of the parameter is not BitData...");
                }
            }
            else
                return null;
        }


        /// <summary>
        /// Performs an implicit conversion from <see cref="System.String"/> to <see cref="DfxValue"/>.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator DfxValue(String val)
        {
            return new DfxValue(val);
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="System.Boolean"/> to <see cref="DfxValue"/>.
        /// </summary>
        /// <param name="val">if set to <c>true</c> [val].</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator DfxValue(Boolean val)
        {
            return new DfxValue(val);
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="System.UInt32"/> to <see cref="DfxValue"/>.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator DfxValue(UInt32 val)
        {
            return new DfxValue(val);
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="System.UInt64"/> to <see cref="DfxValue"/>.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator DfxValue(UInt64 val)
        {
            return new DfxValue(val);
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="BitData"/> to <see cref="DfxValue"/>.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator DfxValue(BitData val)
        {
            return new DfxValue(val);
        }

        /// <summary>
        /// Only a leading "0x" (any case) selects hex. Unlike the implicit conversions, an 'x'
        /// elsewhere makes the text invalid.
        /// </summary>
        private static UInt32 _ConvertToInt(String value)
        {
            value = value.ToLower();
            var nBase = 10;
            if (value.StartsWith("0x"))
            {
                value = value.Substring(2);
                nBase = 16;
            }
            if (nBase == 10)
            {
                return Convert.ToUInt32(value);
            }
            else
            {
                return Convert.ToUInt32(value, nBase);
            }
        }

        static UInt64 _ConvertToInt64(String value)
        {
            value = value.ToLower();
            var nBase = 10;
            if (value.StartsWith("0x"))
            {
                value = value.Substring(2);
                nBase = 16;
            }
            // Convert.ToUInt64 with base 10 rejects a sign or surrounding whitespace that the
            // one-argument overload would accept.
            return Convert.ToUInt64(value, nBase);
        }
    }

    /// <summary>
    /// This object holds infromation about a call and its scope
    /// </summary>
    [Serializable]
    public class DfxCall : DalMarshalByRef
    {
        /// <summary>
        /// Gets or sets the name of the function to call
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the resource associated with the call.
        /// </summary>
        /// <value>The name of the resource.</value>
        public string ResourceName { get; set; }

        /// <summary>
        /// Gets or sets the builder that the call belongs to
        /// </summary>
        /// <value>The builder.</value>
        public string Builder { get; set; }

        /// <summary>
        /// Gets or sets the start.
        /// </summary>
        /// <value>The start.</value>
        public string Start { get; set; }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>The length.</value>
        public string Length { get; set; }

        /// <summary>
        /// Gets or sets the scope type of the call
        /// </summary>
        /// <value>The scope.</value>
        public ECallScopeType Scope { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DfxCall"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="resourceN">The resource N.</param>
        /// <param name="builder">The builder.</param>
        /// <param name="start">The start.</param>
        /// <param name="length">The length.</param>
        /// <param name="scope">The scope.</param>
        /// <param name="value">The value.</param>
        public DfxCall(string name, string resourceN, string builder, string start, string length, string scope, string value)
        {
            // The scope text is parsed ignoring case. A name that is not in ECallScopeType, or a
            // null scope, is rethrown with the call name and text in the message.
            this.Name = name;
            this.ResourceName = resourceN;
            this.Builder = builder;
            this.Start = start;
            this.Length = length;
            try
            {
                this.Scope = (ECallScopeType)Enum.Parse(typeof(ECallScopeType), scope, true);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("I had a problem with Call {0} when trying to parse the scope {1} the problem was: {2}", name, scope, ex.Message));
            }

            this.Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DfxCall"/> class.
        /// </summary>
        public DfxCall()
        {
        }
    }

    /// <summary>
    /// this object holds information about the items of an enum dictionary.
    /// </summary>
    [Serializable]
    public class DfxParameterEnum : DalMarshalByRef
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DfxParameterEnum"/> class.
        /// </summary>
        public DfxParameterEnum()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DfxParameterEnum"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="dictionaryEnums">The dictionary enums.</param>
        public DfxParameterEnum(EEnumType type, SerializableDictionary<String, String> dictionaryEnums)
        {
            this.Type = type;
            // Names are matched ignoring case, and adding a duplicate name that differs only in
            // case throws.
            Enums = new SerializableDictionary<String, DfxValue>(StringComparer.OrdinalIgnoreCase);
            DfxValue val;
            foreach (KeyValuePair<String, String> kvp in dictionaryEnums)
            {
                int nBase = 10;
                // A value containing any "x" is parsed as hex, for example "0x8" gives 8.
                // Otherwise it is parsed as decimal. All values are stored as unsigned decimal
                // text.
                if (kvp.Value.ToLower().Contains("x"))
                {
                    nBase = 16;
                }

                switch (type)
                {
                    case EEnumType.BitPosition:
                        // Bit positions are stored as 64-bit masks, not as bit indices. For
                        // example, "0x8" is stored as "8".
                        val = new DfxValue(Convert.ToUInt64(kvp.Value, nBase));
                        break;
                    case EEnumType.Integer:
                        if (nBase == 10)
                        {
                            val = new DfxValue(Convert.ToUInt32(kvp.Value));
                        }
                        else
                        {
                            val = new DfxValue(Convert.ToUInt32(kvp.Value, nBase));
                        }
                        break;
                    case EEnumType.Long:
                        if (nBase == 10)
                        {
                            val = new DfxValue(Convert.ToUInt64(kvp.Value));
                        }
                        else
                        {
                            val = new DfxValue(Convert.ToUInt64(kvp.Value, nBase));
                        }
                        break;
                    case EEnumType.BitData:
                        // BitData entries use the text as given, without applying the hex/decimal
                        // choice above.
                        val = new DfxValue(new BitData(kvp.Value));
                        break;
                    default:
                        // Boolean and String enum types have no case here, so building an enum of
                        // those types throws.
                        throw new Exception("The Enum type " + type + " is not recognized for Enum values");
                }
                Enums.Add(kvp.Key, val);
            }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public EEnumType Type { get; set; }

        /// <summary>
        /// Gets or sets the enums.
        /// </summary>
        /// <value>The enums.</value>
        public SerializableDictionary<String, DfxValue> Enums { get; set; }

        /// <summary>
        /// Gets the mnemonic.
        /// </summary>
        /// <param name="value">The value.</param>
        internal String GetMnemonic(DfxValue value)
        {
            String strMemonic = "";
            // nW holds the parsed hex input; it is compared only when the input is hex.
            uint nW = uint.MaxValue;

            int nBase = 16;
            if (HasValue(value))
            {
                if (value.Value.ToLower().Contains("x"))
                {
                    // Hex input is parsed as 32-bit, so a 64-bit mask above uint.MaxValue throws
                    // OverflowException even for Long or BitPosition enums.
                    nW = Convert.ToUInt32(value.Value, nBase);
                }
                foreach (KeyValuePair<String, DfxValue> oVal in this.Enums)
                {
                    // Match is by exact decimal text. For example, input "0x10" matches a stored
                    // "16", but " 16" or "016" does not.
                    if (oVal.Value.Value == value.Value || (value.Value.ToLower().Contains("x") && oVal.Value.Value == nW.ToString()))
                    {
                        strMemonic = oVal.Key;
                        break;
                    }
                }
            }
            return strMemonic;
        }

        /// <summary>
        /// Determines whether the specified value has value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// 	<c>true</c> if the specified value has value; otherwise, <c>false</c>.
        /// </returns>
        internal bool HasValue(DfxValue value)
        {
            bool bFound = false;

            uint nW = uint.MaxValue;

            int nBase = 16;

            if (value.Value.ToLower().Contains("x"))
            {
                nW = Convert.ToUInt32(value.Value, nBase);
            }

            foreach (KeyValuePair<String, DfxValue> oVal in this.Enums)
            {
                // Unlike GetMnemonic, this loop does not stop at the first match. The result is
                // only whether any entry matched.
                if (oVal.Value.Value == value.Value || (value.Value.ToLower().Contains("x") && oVal.Value.Value == nW.ToString()))
                {
                    bFound = true;
                }
            }
            return bFound;
        }

    }

    /// <summary>
    /// This object holds information about a resource
    /// </summary>
    [Serializable]
    public class DfxResource : DalMarshalByRef
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>The size.</value>
        public string Size { get; set; }

        /// <summary>
        /// Gets or sets the builder.
        /// </summary>
        /// <value>The builder.</value>
        public string Builder { get; set; }

        /// <summary>
        /// Gets or sets the read operation.
        /// </summary>
        /// <value>The read operation.</value>
        public string ReadOperation { get; set; }

        /// <summary>
        /// Gets or sets the write operation.
        /// </summary>
        /// <value>The write operation.</value>
        public string WriteOperation { get; set; }

        /// <summary>
        /// Gets or sets the SNL.
        /// </summary>
        /// <value>The SNL.</value>
        public string Snl { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public BitData Value { get; set; }

        /// <summary>
        /// Gets or sets the state nav value.
        /// </summary>
        /// <value>The state nav value.</value>
        public IStateNav StateNavValue { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DfxResource"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="size">The size.</param>
        /// <param name="builder">The builder.</param>
        /// <param name="readOp">The read op.</param>
        /// <param name="writeOp">The write op.</param>
        /// <param name="snl">The SNL.</param>
        public DfxResource(string name, string size, string builder, string readOp, string writeOp, string snl)
        {
            this.Name = name;
            this.Size = size;
            this.Builder = builder;
            this.ReadOperation = readOp;
            this.WriteOperation = writeOp;
            this.Snl = snl;
            try
            {
                // Size must be decimal integer text, and the BitData is created with that width. A
                // null size yields 0 from Convert.ToInt32. Other parse failures are rethrown
                // naming the resource and size.
                this.Value = new BitData(Convert.ToInt32(this.Size));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("There was a problem when creating the bitData for resource:{0} this is likely because size={1} error was:{2}", name, size, ex.Message));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DfxResource"/> class.
        /// </summary>
        public DfxResource()
        {
        }
    }

    /// <summary>
    /// Holds the resources and defs; duplicated resource names get a "_duplicated" suffix with a running count.
    /// </summary>
    [Serializable]
    public class DfxResourceCollection : DalMarshalByRef
    {
        private readonly List<DfxResource> _oResources;
        private readonly Dictionary<string, string> _oDefs;

        public SerializableDictionary<string, DfxResource> Resources
        {
            get
            {
                // Built anew on every read, so changes to the returned dictionary do not reach the
                // collection. Keys are compared ignoring case.
                SerializableDictionary<string, DfxResource> oRet = new SerializableDictionary<string, DfxResource>(StringComparer.OrdinalIgnoreCase);
                var nDuplicatedCount = 0;
                foreach (var oResource in _oResources)
                {
                    if (!oRet.ContainsKey(oResource.Name))
                    {
                        oRet.Add(oResource.Name, oResource);
                    }
                    else
                    {
                        // The counter is shared across all names. Repeats of "A", "a", "B" give
                        // "A", "a_duplicated0", "B" and so on. Add throws if a generated name
                        // already exists as a real resource name.
                        oRet.Add(oResource.Name + "_duplicated" + nDuplicatedCount, oResource);
                        nDuplicatedCount++;
                    }
                }
                return oRet;
            }
        }

        public SerializableDictionary<string, string> Defs
        {
            get
            {
                // This is a case-insensitive copy. Two source keys that differ only in case make
                // Add throw.
                SerializableDictionary<string, string> oRet = new SerializableDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, string> oVal in _oDefs)
                {
                    oRet.Add(oVal.Key, oVal.Value);
                }
                return oRet;
            }
        }

        /// <summary>
        /// The list and dictionary are kept by reference, not copied, so later changes by the
        /// caller show through Resources and Defs.
        /// </summary>
        public DfxResourceCollection(List<DfxResource> resources, Dictionary<string, string> defs)
        {
            _oResources = resources;
            _oDefs = defs;
        }
    }
    #endregion

    #region Surrogates region
    /// <summary>
    /// All the surrogates for the DfxHooksObjects
    /// </summary>
    public class DfxParameterSurrogate : ISerializationSurrogate
    {
        /// <summary>
        /// Retrieves the data to be serialized for a given object.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with serialization data.</param>
        /// <param name="context">The destination for this serialization (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>).</param>
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            DfxParameter oDParameter = (DfxParameter)obj;
            DfxValue oTempDfxValue = new DfxValue();

            if (oDParameter._oEnableValue != null)
            {
                info.AddValue("_oEnableValue", oDParameter._oEnableValue, oDParameter._oEnableValue.GetType());
            }
            else
            {
                // The shared empty DfxValue stands in for null members so that these entries are
                // always present for the reader. EnableValue gets its own "0" placeholder below.
                info.AddValue("_oEnableValue", oTempDfxValue, oTempDfxValue.GetType());
            }

            if (oDParameter._oDefaultValue != null)
            {
                info.AddValue("_oDefaultValue", oDParameter._oDefaultValue, oDParameter._oDefaultValue.GetType());
            }

            info.AddValue("DefaultValue", oDParameter.DefaultValue, typeof(DfxValue));

            if (oDParameter._oMaxValue != null)
            {
                if (oDParameter._oMaxValue.Value != null)
                {
                    info.AddValue("_oMaxValue", oDParameter._oMaxValue, oDParameter._oMaxValue.GetType());
                }
                else
                {
                    // Type is passed as _oMaxValue's own runtime type while the object added is
                    // the shared empty placeholder.
                    info.AddValue("_oMaxValue", oTempDfxValue, oDParameter._oMaxValue.GetType());
                }

            }
            else
            {
                info.AddValue("_oMaxValue", oTempDfxValue, oTempDfxValue.GetType());
            }

            if (oDParameter._oMinValue != null)
            {
                if (oDParameter._oMinValue.Value != null)
                {
                    info.AddValue("_oMinValue", oDParameter._oMinValue, oDParameter._oMinValue.GetType());
                }
                else
                {
                    info.AddValue("_oMinValue", oTempDfxValue, oDParameter._oMinValue.GetType());
                }

            }
            else
            {
                info.AddValue("_oMinValue", oTempDfxValue, oTempDfxValue.GetType());
            }

            if (oDParameter.MaxValue != null)
            {

                info.AddValue("MaxValue", oDParameter.MaxValue, oDParameter.MaxValue.GetType());
            }
            else
            {
                info.AddValue("MaxValue", oTempDfxValue, oTempDfxValue.GetType());
            }

            if (oDParameter.MinValue != null)
            {

                info.AddValue("MinValue", oDParameter.MinValue, oDParameter.MinValue.GetType());
            }
            else
            {
                info.AddValue("MinValue", oTempDfxValue, oTempDfxValue.GetType());
            }

            if (oDParameter._oReadValue != null)
            {
                info.AddValue("_oReadValue", oDParameter._oReadValue, oDParameter._oReadValue.GetType());
            }

            if (oDParameter._oValue != null)
            {
                info.AddValue("_oValue", oDParameter._oValue, oDParameter._oValue.GetType());
            }

            info.AddValue("AccessType", oDParameter.AccessType);

            info.AddValue("Calls", oDParameter.Calls);

            info.AddValue("Description", oDParameter.Description);



            if (oDParameter.EnableValue != null)
            {
                info.AddValue("EnableValue", oDParameter.EnableValue, oDParameter.EnableValue.GetType());
            }
            else
            {
                // EnableValue is substituted with a typeless DfxValue whose text is "0" when the
                // parameter has none, so the reader always finds an "EnableValue" entry.
                oTempDfxValue = new DfxValue();
                oTempDfxValue.Value = "0";
                info.AddValue("EnableValue", oTempDfxValue, oTempDfxValue.GetType());
            }

            info.AddValue("GlobalLoadPosition", oDParameter.GlobalLoadPosition, typeof(EGlobalLoadPosition));

            info.AddValue("IsEnableParameter", oDParameter.IsEnableParameter);

            info.AddValue("Name", oDParameter.Name);

            info.AddValue("ProcParamPosition", oDParameter.ProcParamPosition);

            info.AddValue("ReadValue", oDParameter.ReadValue, typeof(DfxValue));

            info.AddValue("Sequence", oDParameter.Sequence);

            info.AddValue("Type", oDParameter.Type);

            info.AddValue("Value", oDParameter.Value, typeof(DfxValue));
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with serialization data.</param>
        /// <param name="context">The destination for this serialization (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>).</param>
        /// <param name="selector">The surrogate selector where the serialization process begins.</param>
        /// <returns>
        /// Returns the populated <see cref="T:System.Runtime.Serialization.SerializationInfo"></see>.
        /// </returns>
        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            DfxParameter oParameter = (DfxParameter)obj;
            DfxValue oTempDfxValue = new DfxValue();

            // Nothing is read back for "_oEnableValue" before "EnableValue", or for
            // "MaxValue"/"MinValue". Only the entries listed below are restored.
            oParameter.AccessType = (EAccessType)info.GetValue("AccessType", typeof(EAccessType));

            oParameter.Calls = (List<DfxCall>)info.GetValue("Calls", typeof(List<DfxCall>));

            oParameter.Description = info.GetString("Description");

            Type dType = Type.GetType("Intel.DAL.Services.DfxHooks.EGlobalLoadPosition");

            oParameter.GlobalLoadPosition = (EGlobalLoadPosition)info.GetValue("GlobalLoadPosition", dType);

            oParameter.IsEnableParameter = (bool)info.GetValue("IsEnableParameter", typeof(bool));

            oParameter.Name = info.GetString("Name");

            dType = Type.GetType("System.Int32");
            oParameter.ProcParamPosition = (Int32)info.GetValue("ProcParamPosition", dType);

            dType = Type.GetType("System.Int32");
            oParameter.Sequence = (Int32)info.GetValue("Sequence", dType);

            //cast the static type first
            dType = Type.GetType("Intel.DAL.Services.DfxHooks.DfxValue");
            oParameter._oDefaultValue = ((DfxValue)info.GetValue("_oDefaultValue", dType));

            // A null entry is a value whose text is null; the field read above already holds it.
            dType = Type.GetType("Intel.DAL.Services.DfxHooks.DfxValue");
            oTempDfxValue = ((DfxValue)info.GetValue("DefaultValue", dType));
            if (oTempDfxValue != null)
                oParameter.DefaultValue = oTempDfxValue;

            dType = Type.GetType("Intel.DAL.Services.DfxHooks.DfxValue");
            oParameter._oMaxValue = ((DfxValue)info.GetValue("_oMaxValue", dType));

            dType = Type.GetType("Intel.DAL.Services.DfxHooks.DfxValue");
            oParameter._oMinValue = ((DfxValue)info.GetValue("_oMinValue", dType));

            dType = Type.GetType("Intel.DAL.Services.DfxHooks.DfxValue");
            oParameter._oValue = ((DfxValue)info.GetValue("_oValue", dType));

            dType = Type.GetType("Intel.DAL.Services.DfxHooks.DfxValue");
            oTempDfxValue = ((DfxValue)info.GetValue("Value", dType));
            if (oTempDfxValue != null)
                oParameter.Value = oTempDfxValue;

            dType = Type.GetType("Intel.DAL.Services.DfxHooks.DfxValue");
            oParameter._oEnableValue = ((DfxValue)info.GetValue("_oEnableValue", dType));

            dType = Type.GetType("Intel.DAL.Services.DfxHooks.DfxValue");
            oParameter._oReadValue = ((DfxValue)info.GetValue("_oReadValue", dType));

            dType = Type.GetType("Intel.DAL.Services.DfxHooks.DfxValue");
            oTempDfxValue = ((DfxValue)info.GetValue("ReadValue", dType));
            if (oTempDfxValue != null)
                oParameter.ReadValue = oTempDfxValue;

            dType = Type.GetType("Intel.DAL.Services.DfxHooks.EType");
            oParameter.Type = ((EType)info.GetValue("Type", dType));

            return oParameter;
        }
    }

    public class DfxValueSurrogate : ISerializationSurrogate
    {
        /// <summary>
        /// Retrieves the data to be serialized for a given object.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with serialization data.</param>
        /// <param name="context">The destination for this serialization (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>).</param>
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            DfxValue oValue = (DfxValue)obj;
            DfxParameterEnum oEnums = new DfxParameterEnum();

            var nCounter = 0;
            

            info.AddValue("Type", oValue.Type);

            if (oValue.Value != null)
            {
                info.AddValue("Value", oValue.Value);
            }
            else
            {
                // A null Value is written as null, and GetString reads it back as null.
                info.AddValue("Value", (string)null);
            }


            if (oValue.Enums != null)
            {
                // The count is written before the entries so the reader knows how many numbered
                // "kvp.KeyN"/"kvp.ValueN" pairs to fetch. The numbering starts at 1: the first
                // pair is "kvp.Key1"/"kvp.Value1".
                info.AddValue("Enums.Enums.Count", oValue.Enums.Enums.Count);
            }
            else
            {
                // A null Enums is written as a count of 0 plus an empty DfxParameterEnum. After
                // deserialization, Enums is therefore never null, only empty.
                info.AddValue("Enums.Enums.Count", 0);
            }


            if (oValue.Enums != null)
            {
                info.AddValue("Enums", oValue.Enums, oValue.Enums.GetType());
                foreach (var kvp in oValue.Enums.Enums)
                {
                    nCounter++;
                    var key = "kvp.Key" + nCounter;
                    var val = "kvp.Value" + nCounter;

                    info.AddValue(key, kvp.Key);
                    info.AddValue(val, kvp.Value, kvp.Value.GetType());
                }
            }
            else
            {
                oEnums.Enums = new SerializableDictionary<string, DfxValue>(StringComparer.OrdinalIgnoreCase);

                info.AddValue("Enums", oEnums);
            }



        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with serialization data.</param>
        /// <param name="context">The destination for this serialization (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>).</param>
        /// <param name="selector">The surrogate selector where the serialization process begins.</param>
        /// <returns>
        /// Returns the populated <see cref="T:System.Runtime.Serialization.SerializationInfo"></see>.
        /// </returns>
        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            DfxValue oValue = (DfxValue)obj;
            oValue.Enums = new DfxParameterEnum();

            var nCounter = 0;

            Type dType = Type.GetType("Intel.DAL.Services.DfxHooks.EType");
            oValue.Type = (EType)info.GetValue("Type", dType);

            oValue.Value = info.GetString("Value");


            dType = Type.GetType("Intel.DAL.Services.DfxHooks.DfxParameterEnum");
            oValue.Enums = (DfxParameterEnum)info.GetValue("Enums", dType);

            // The Enums dictionary that arrived with the "Enums" entry is discarded and rebuilt
            // from the numbered pairs, using a case-insensitive key comparer.
            oValue.Enums.Enums = new SerializableDictionary<String, DfxValue>(StringComparer.OrdinalIgnoreCase);

            nCounter = (int)info.GetValue("Enums.Enums.Count", nCounter.GetType());

            // Pairs are read from N down to 1, so they are re-added in reverse of their written
            // order. Dictionary enumeration order after a round trip can therefore differ from the
            // original.
            for (; nCounter > 0; nCounter--)
            {
                var key = "kvp.Key" + nCounter;
                var val = "kvp.Value" + nCounter;

                //cast the static type first
                dType = Type.GetType("System.String");
                var lTempKey = (String)info.GetValue(key, dType);

                dType = Type.GetType("Intel.DAL.Services.DfxHooks.DfxValue");
                var oTempValue = (DfxValue)info.GetValue(val, dType);


                // Add throws if two keys differ only in case, because the comparer ignores case.
                oValue.Enums.Enums.Add(lTempKey, oTempValue);
            }

            return oValue;
        }
    }

    public class DfxCallSurrogate : ISerializationSurrogate
    {
        /// <summary>
        /// Retrieves the data to be serialized for a given object.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with serialization data.</param>
        /// <param name="context">The destination for this serialization (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>).</param>
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            DfxCall oCall = (DfxCall)obj;

            info.AddValue("Builder", oCall.Builder);

            info.AddValue("Length", oCall.Length);
            info.AddValue("Name", oCall.Name);
            info.AddValue("ResourceName", oCall.ResourceName);
            info.AddValue("Scope", oCall.Scope);
            info.AddValue("Start", oCall.Start);
            info.AddValue("Value", oCall.Value);
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with serialization data.</param>
        /// <param name="context">The destination for this serialization (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>).</param>
        /// <param name="selector">The surrogate selector where the serialization process begins.</param>
        /// <returns>
        /// Returns the populated <see cref="T:System.Runtime.Serialization.SerializationInfo"></see>.
        /// </returns>
        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            DfxCall oCall = (DfxCall)obj;

            // GetObjectData adds every entry, null ones too, so GetString finds each of them.
            oCall.Builder = info.GetString("Builder");

            oCall.Length = info.GetString("Length");

            oCall.Name = info.GetString("Name");

            oCall.ResourceName = info.GetString("ResourceName");

            Type dType = Type.GetType("Intel.DAL.Services.DfxHooks.ECallScopeType");
            oCall.Scope = (ECallScopeType)info.GetValue("Scope", dType);

            oCall.Start = info.GetString("Start");

            oCall.Value = info.GetString("Value");

            return oCall;
        }
    }

    public class DfxParameterEnumSurrogate : ISerializationSurrogate
    {
        /// <summary>
        /// Retrieves the data to be serialized for a given object.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with serialization data.</param>
        /// <param name="context">The destination for this serialization (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>).</param>
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            DfxParameterEnum oEnum = (DfxParameterEnum)obj;

            // The whole dictionary is added as "Enums" and also written again as numbered pairs.
            // The reader keeps only the numbered pairs.
            info.AddValue("Enums", oEnum.Enums);

            info.AddValue("Enums.Count", oEnum.Enums.Count);

            var nCounter = 0;

            foreach (KeyValuePair<string, DfxValue> kvp in oEnum.Enums)
            {
                nCounter++;
                var key = "kvp.Key" + nCounter;
                var val = "kvp.Value" + nCounter;

                info.AddValue(key, kvp.Key);
                info.AddValue(val, kvp.Value, kvp.Value.GetType());
            }

            info.AddValue("Type", oEnum.Type);
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with serialization data.</param>
        /// <param name="context">The destination for this serialization (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>).</param>
        /// <param name="selector">The surrogate selector where the serialization process begins.</param>
        /// <returns>
        /// Returns the populated <see cref="T:System.Runtime.Serialization.SerializationInfo"></see>.
        /// </returns>
        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            DfxParameterEnum oEnum = (DfxParameterEnum)obj;

            var nCounter = 0;
            nCounter = (Int32)info.GetValue("Enums.Count", nCounter.GetType());

            Type dType = Type.GetType("Intel.DAL.Services.DfxHooks.EEnumType");
            oEnum.Type = (EEnumType)info.GetValue("Type", dType);

            oEnum.Enums = (SerializableDictionary<String, DfxValue>)info.GetValue("Enums", typeof(SerializableDictionary<String, DfxValue>));
            // This replaces the deserialized dictionary just fetched with an empty
            // case-insensitive one, filled below from "kvp.KeyN"/"kvp.ValueN".
            oEnum.Enums = new SerializableDictionary<String, DfxValue>(StringComparer.OrdinalIgnoreCase);

            for (; nCounter > 0; nCounter--)
            {
                var key = "kvp.Key" + nCounter;
                var val = "kvp.Value" + nCounter;

                //cast the static type first
                dType = Type.GetType("System.String");
                var lTempKey = (String)info.GetValue(key, dType);

                dType = Type.GetType("Intel.DAL.Services.DfxHooks.DfxValue");
                var oTempValue = (DfxValue)info.GetValue(val, dType);


                oEnum.Enums.Add(lTempKey, oTempValue);
            }
            return oEnum;
        }

    }

    public class DfxResourceSurrogate : ISerializationSurrogate
    {
        /// <summary>
        /// Retrieves the data to be serialized for a given object.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with serialization data.</param>
        /// <param name="context">The destination for this serialization (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>).</param>
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            DfxResource oResource = (DfxResource)obj;

            info.AddValue("Builder", oResource.Builder, typeof(string));

            info.AddValue("Name", oResource.Name, typeof(string));

            info.AddValue("ReadOperation", oResource.ReadOperation, typeof(string));
            info.AddValue("Size", oResource.Size, typeof(string));
            info.AddValue("Snl", oResource.Snl, typeof(string));
            info.AddValue("Value", oResource.Value, typeof(BitData));
            info.AddValue("WriteOperation", oResource.WriteOperation, typeof(string));
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with serialization data.</param>
        /// <param name="context">The destination for this serialization (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>).</param>
        /// <param name="selector">The surrogate selector where the serialization process begins.</param>
        /// <returns>
        /// Returns the populated <see cref="T:System.Runtime.Serialization.SerializationInfo"></see>.
        /// </returns>
        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            DfxResource oResource = (DfxResource)obj;

            // GetObjectData adds every entry read here, null ones too.
            oResource.Builder = info.GetString("Builder");

            oResource.Name = info.GetString("Name");

            oResource.ReadOperation = info.GetString("ReadOperation");

            oResource.Size = info.GetString("Size");

            oResource.Snl = info.GetString("Snl");

            oResource.WriteOperation = info.GetString("WriteOperation");

            Type dType = typeof(BitData);
            oResource.Value = ((BitData)info.GetValue("Value", dType));
            return oResource;
        }
    }

    public class DfxResourceCollectionSurrogate : ISerializationSurrogate
    {
        /// <summary>
        /// Retrieves the data to be serialized for a given object.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with serialization data.</param>
        /// <param name="context">The destination for this serialization (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>).</param>
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // Nothing is written for a collection, and SetObjectData returns the object as handed
            // in. Its resources and defs are not carried through this surrogate.
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with serialization data.</param>
        /// <param name="context">The destination for this serialization (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>).</param>
        /// <param name="selector">The surrogate selector where the serialization process begins.</param>
        /// <returns>
        /// Returns the populated <see cref="T:System.Runtime.Serialization.SerializationInfo"></see>.
        /// </returns>
        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            return obj;
        }
    }
    #endregion
    [Serializable]
    internal class HookLoad
    {
        /// <summary>
        /// A plain pair of name and call texts with no logic of its own.
        /// </summary>
        public String Name { get; set; }
        public String Call { get; set; }
        internal HookLoad(string name, string call)
        {
            Name = name;
            Call = call;
        }
    }

    #region DfxService
    /// <summary>
    /// The DFx-hooks service. The debug layer creates it with the root of the hook tree and the
    /// resources, and calls it; the hooks are every node below the root, not the root itself.
    /// </summary>
    public class DfxService : DalMarshalByRef, IServiceDfxHooks
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(DfxService));

        private readonly IDfxHook _oRoot;
        private readonly DfxResourceCollection _oResources;
        private readonly List<Action<string>> _oNotifiers = new List<Action<string>>();

        public DfxService(IDfxHook root, DfxResourceCollection resources)
        {
            _oRoot = root;
            _oResources = resources;
        }

        #region State model
        /// <summary>
        /// Each transition is the hook's own, so DfxStates' table decides the new state; the event
        /// is published either way.
        /// </summary>
        public void RequestDfxHook(IDfxHook dfxHook)
        {
            dfxHook._request();
            PublishHookEvent(dfxHook.Path, "request");
        }

        public void ReleaseDfxHook(IDfxHook dfxHook)
        {
            dfxHook._release();
            PublishHookEvent(dfxHook.Path, "release");
        }

        public void LoadDfxHook(IDfxHook dfxHook)
        {
            dfxHook._load();
            PublishHookEvent(dfxHook.Path, "load");
        }

        public void UnloadDfxHook(IDfxHook dfxHook)
        {
            dfxHook._unload();
            PublishHookEvent(dfxHook.Path, "unload");
        }

        /// <summary>
        /// Loads every loaded hook again, as after a target reset.
        /// </summary>
        public void ReloadHooks()
        {
            foreach (IDfxHook oHook in GetHooksByState(EDfxState.Loaded))
            {
                LoadDfxHook(oHook);
            }
        }

        public void Subscribe(Action<string> notifier)
        {
            _oNotifiers.Add(notifier);
        }

        /// <summary>
        /// Every subscriber gets "path: action", for example "root.a: load".
        /// </summary>
        public void PublishHookEvent(string HookPath, string action)
        {
            string strEvent = HookPath + ": " + action;
            s_logger.Debug(strEvent);
            foreach (Action<string> oNotifier in _oNotifiers)
            {
                oNotifier(strEvent);
            }
        }
        #endregion

        #region Enable state
        public void UpdateHooksEnableState(IDfxHook dfxHook, bool bUpdateTrueOrFalse)
        {
            dfxHook.Enabled = bUpdateTrueOrFalse;
            foreach (IDfxHook oHook in FindAllNodesFromParent(dfxHook))
            {
                oHook.Enabled = bUpdateTrueOrFalse;
            }
        }

        /// <summary>
        /// Gives every hook below the hook's own Enabled, and returns it.
        /// </summary>
        public bool UpdateHooksToTrueOrFalse(IDfxHook oDfxHook)
        {
            UpdateHooksEnableState(oDfxHook, oDfxHook.Enabled);
            return oDfxHook.Enabled;
        }
        #endregion

        #region Queries
        public List<IDfxHook> GetHooksByState(EDfxState eDfxState)
        {
            return GetHooksByPredicate("_findalldown(state=" + eDfxState + ")");
        }

        public List<IDfxHook> GetHooksByClass(EClass eClass)
        {
            return FindAllNodesFromParent(_oRoot).FindAll(oHook => _IsOfClass(oHook, eClass));
        }

        public List<IDfxHook> GetHooksByClassAndState(EClass eClass, EDfxState dfxState)
        {
            return GetHooksByState(dfxState).FindAll(oHook => _IsOfClass(oHook, eClass));
        }

        public List<IDfxHook> GetDfxHooksByName(string strHookName)
        {
            return FindAllNodesFromParent(_oRoot).FindAll(oHook => oHook.Name == strHookName);
        }

        /// <summary>
        /// The path is read as the SNL type= term reads it, so "root.a*" finds root.a and below.
        /// </summary>
        public List<IDfxHook> GetHooksByPath(string strHookPath)
        {
            return GetHooksByPredicate("_findalldown(type=" + strHookPath + ")");
        }

        public List<IDfxHook> GetHooksByPredicate(string strPredicate)
        {
            return _oRoot.Select(strPredicate);
        }

        /// <summary>
        /// Ids are compared ignoring case; hooks with no Id are passed over. Null when none has it.
        /// </summary>
        public IDfxHook GetHookById(string strHookId)
        {
            return FindAllNodesFromParent(_oRoot).Find(oHook => oHook.Id != null && oHook.Id.Equals(strHookId, StringComparison.OrdinalIgnoreCase));
        }

        public List<IDfxHook> GetHooksByNode(Node deviceNode)
        {
            return FindAllNodesFromParent(_oRoot).FindAll(oHook => oHook.LNodeReference == deviceNode);
        }

        public List<IDfxHook> FindAllNodesFromParent(IDfxHook currentNode)
        {
            return currentNode.Select("_findalldown(name=*)");
        }

        /// <summary>
        /// Null when no hook has that path.
        /// </summary>
        public IDfxHook Find(string strHookPath)
        {
            return FindAllNodesFromParent(_oRoot).Find(oHook => oHook.Path == strHookPath);
        }

        /// <summary>
        /// The hooks of that class (ALL: any) that are bound to a target node.
        /// </summary>
        public List<IDfxHook> GetSupportedDfxHooks(EClass eClass)
        {
            return GetHooksByClass(eClass).FindAll(oHook => oHook.LNodeReference != null);
        }

        /// <summary>
        /// The hooks whose Type, read as a regular expression, matches the node's name.
        /// </summary>
        public List<IDfxHook> GetSupportedDfxHooks(Node deviceNode)
        {
            return FindAllNodesFromParent(_oRoot).FindAll(oHook =>
            {
                string strType = ((DfxHookComposite)oHook).Current.Type;
                return strType != null && EvaluateRegularExpression(deviceNode.Name, strType);
            });
        }

        public bool EvaluateRegularExpression(string strDevice, string strCondition)
        {
            return Regex.IsMatch(strDevice, strCondition);
        }

        private static bool _IsOfClass(IDfxHook oHook, EClass eClass)
        {
            return eClass == EClass.ALL || oHook.Class == eClass;
        }
        #endregion

        #region Save and restore
        public byte[] SerializeHooks()
        {
            return _SerializeHooks(FindAllNodesFromParent(_oRoot));
        }

        public byte[] SerializeHooks(string DfxHook)
        {
            return _SerializeHooks(FindAllNodesFromParent(_oRoot).FindAll(oHook => oHook.Path == DfxHook));
        }

        /// <summary>
        /// Each hook read takes the hook of the tree with the same path: its Enabled and its
        /// parameters' values. False when one of them is not in the tree; the others are still
        /// applied.
        /// </summary>
        public bool ApplyHookValues(byte[] ai1BinaryData)
        {
            return _ApplyHookValues(_DeserializeHooks(ai1BinaryData), new List<IDfxHook>());
        }

        public void SaveDfxHooks(EClass eHookClass, EDfxState eHookState, string strFileName)
        {
            File.WriteAllBytes(strFileName, _SerializeHooks(GetHooksByClassAndState(eHookClass, eHookState)));
        }

        public void SaveDfxHooks(EClass eHookClass, string strFileName)
        {
            File.WriteAllBytes(strFileName, _SerializeHooks(GetHooksByClass(eHookClass)));
        }

        /// <summary>
        /// Applies the values of the saved hooks of that class and state, and returns those hooks
        /// of the tree.
        /// </summary>
        public List<IDfxHook> RestoreDfxHooks(EClass eHookClass, EDfxState eHookState, string strFileName)
        {
            return _RestoreDfxHooks(strFileName, oHook => _IsOfClass(oHook, eHookClass) && oHook.eDfxState == eHookState);
        }

        public List<IDfxHook> RestoreDfxHooks(EClass eHookClass, string strFileName)
        {
            return _RestoreDfxHooks(strFileName, oHook => _IsOfClass(oHook, eHookClass));
        }

        private List<IDfxHook> _RestoreDfxHooks(string strFileName, Predicate<IDfxHook> match)
        {
            List<IDfxHook> oRestored = new List<IDfxHook>();
            _ApplyHookValues(_DeserializeHooks(File.ReadAllBytes(strFileName)).FindAll(match), oRestored);
            return oRestored;
        }

        private bool _ApplyHookValues(List<IDfxHook> oSavedHooks, List<IDfxHook> oApplied)
        {
            bool bAllFound = true;
            List<IDfxHook> oHooks = FindAllNodesFromParent(_oRoot);
            foreach (IDfxHook oSaved in oSavedHooks)
            {
                IDfxHook oHook = oHooks.Find(oTreeHook => oTreeHook.Path == oSaved.Path);
                if (oHook == null)
                {
                    s_logger.Warn("The hook " + oSaved.Path + " is not in the tree");
                    bAllFound = false;
                    continue;
                }
                oHook.Enabled = oSaved.Enabled;
                SerializableDictionary<string, DfxParameter> oParameters = oHook.Parameters;
                DfxParameter oParameter;
                foreach (DfxParameter oSavedParameter in oSaved.Parameters.Values)
                {
                    if (oParameters.TryGetValue(oSavedParameter.Name, out oParameter))
                        oParameter.Value = oSavedParameter.Value;
                }
                oApplied.Add(oHook);
            }
            return bAllFound;
        }

        /// <summary>
        /// A BinaryFormatter with the six surrogates of the DfxHooks objects.
        /// </summary>
        internal static BinaryFormatter _CreateFormatter()
        {
            StreamingContext oContext = new StreamingContext(StreamingContextStates.All);
            SurrogateSelector oSelector = new SurrogateSelector();
            oSelector.AddSurrogate(typeof(DfxParameter), oContext, new DfxParameterSurrogate());
            oSelector.AddSurrogate(typeof(DfxValue), oContext, new DfxValueSurrogate());
            oSelector.AddSurrogate(typeof(DfxCall), oContext, new DfxCallSurrogate());
            oSelector.AddSurrogate(typeof(DfxParameterEnum), oContext, new DfxParameterEnumSurrogate());
            oSelector.AddSurrogate(typeof(DfxResource), oContext, new DfxResourceSurrogate());
            oSelector.AddSurrogate(typeof(DfxResourceCollection), oContext, new DfxResourceCollectionSurrogate());
            return new BinaryFormatter(oSelector, oContext);
        }

        private static byte[] _SerializeHooks(List<IDfxHook> oHooks)
        {
            using (MemoryStream oStream = new MemoryStream())
            {
                _CreateFormatter().Serialize(oStream, oHooks);
                return oStream.ToArray();
            }
        }

        internal static List<IDfxHook> _DeserializeHooks(byte[] ai1BinaryData)
        {
            using (MemoryStream oStream = new MemoryStream(ai1BinaryData))
            {
                return (List<IDfxHook>)_CreateFormatter().Deserialize(oStream);
            }
        }
        #endregion

        #region Resources
        public SerializableDictionary<string, DfxResource> GetResourcesDictionary()
        {
            return _oResources.Resources;
        }

        /// <summary>
        /// Null when there is no resource of that name.
        /// </summary>
        public DfxResource GetResource(string strResourceName)
        {
            DfxResource oResource;
            _oResources.Resources.TryGetValue(strResourceName, out oResource);
            return oResource;
        }

        /// <summary>
        /// The names that the collection gave a "_duplicated" suffix.
        /// </summary>
        public List<string> GetDuplicatedResources()
        {
            return _oResources.Resources.Keys.Where(strName => strName.Contains("_duplicated")).ToList();
        }
        #endregion
    }
    #endregion
}
