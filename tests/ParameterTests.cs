/*
 * Tests DfxParameter by itself: how Boolean, Integer, Long and enum values are parsed from text,
 * and what Value, MinValue and MaxValue hold. It also covers conversion to BitData and
 * AddParameter's refusal of duplicate names and a second enable parameter. The Parameter helper
 * varies only the type, default, value and enable text, so each case differs from the others only
 * in those.
 */
using System;
using Intel.DAL.Common.BinaryUtilities;
using Xunit;
using static Intel.DAL.Services.DfxHooks.Tests.HookTrees;

namespace Intel.DAL.Services.DfxHooks.Tests
{
    public class ParameterTests
    {
        private static DfxParameter Parameter(string strType, string strDefault, string strValue, string strEnable = "")
        {
            return new DfxParameter("p", strType, "", strDefault, "", "", 0, "RW", strEnable, null, strValue, null, 0);
        }

        [Theory]
        [InlineData("0", "false")]
        [InlineData("1", "true")]
        [InlineData("0x1", "true")]
        [InlineData(null, "false")]
        public void ABooleanDefaultIsReadAsTrueOrFalseAndAtMeansTheDefault(string strDefault, string strExpected)
        {
            // The value "@" means take the default, so Value becomes the very object held in
            // DefaultValue. A Boolean default is read as a number, so 0x1 is true and a null
            // default is false.
            DfxParameter oParameter = Parameter("Boolean", strDefault, "@");

            Assert.Equal(strExpected, oParameter.Value.Value);
            Assert.Same(oParameter.DefaultValue, oParameter.Value);
            Assert.False(oParameter.IsFixedParameter);
        }

        [Fact]
        public void AParameterRefusesABadBooleanOrAnUnknownType()
        {
            Assert.Throws<Exception>(() => Parameter("Boolean", "maybe", "0"));
            Assert.Throws<Exception>(() => Parameter("Float", "0", "0"));
        }

        [Fact]
        public void ABooleanValueTakesOnlyBooleanText()
        {
            DfxParameter oParameter = Parameter("Boolean", "0", "1");
            // Value converts to bool here; Boolean text may be a number or true/false in any case,
            // and bad text throws and keeps the old value.
            oParameter.Value = "0x0";
            Assert.False(oParameter.Value);
            oParameter.Value = "TRUE";
            Assert.True(oParameter.Value);
            Assert.Throws<Exception>(() => oParameter.Value = "maybe");
            Assert.True(oParameter.Value);
        }

        [Fact]
        public void ToBitDataTakesItsWidthFromTheType()
        {
            // The width comes from the type, giving 32, 64 or 1 bits and not the width of the
            // text, while 0x1F still reads as 31.
            BitData oInteger = Parameter("Integer", "0", "0x1F").ToBitData();
            BitData oLong = Parameter("Long", "0", "5").ToBitData();
            BitData oBoolean = Parameter("Boolean", "0", "true").ToBitData();

            Assert.Equal(new[] { 32, 64, 1 }, new[] { oInteger.BitSize, oLong.BitSize, oBoolean.BitSize });
            Assert.Equal(new ulong[] { 31, 5, 1 }, new[] { oInteger.ToUInt64(), oLong.ToUInt64(), oBoolean.ToUInt64() });
        }

        [Fact]
        public void MinAndMaxKeepTheValuesGiven()
        {
            DfxParameter oParameter = Parameter("Integer", "0", "5");
            // Min and max keep the text given, and setting them leaves Value unchanged.
            oParameter.MinValue = "1";
            oParameter.MaxValue = "9";

            Assert.Equal("1", oParameter.MinValue.Value);
            Assert.Equal("9", oParameter.MaxValue.Value);
            Assert.Equal("5", oParameter.Value.Value);
        }

        [Fact]
        public void AddParameterRefusesADuplicateNameInAnyCaseAndASecondEnableParameter()
        {
            DfxHookNode oNode = Node("h");
            oNode.AddParameter(new DfxParameter("en", "Boolean", "", "0", "", "", 0, "RW", "1", null, "0", null, 0));
            Assert.True(oNode.IsEnableNode);

            // Names are compared ignoring case, so EN clashes with en; the second enable parameter
            // is refused as well, leaving one parameter.
            Exception oDuplicate = Assert.Throws<Exception>(() => oNode.AddParameter(new DfxParameter("EN", "Integer", "", "0", "", "", 0, "RW", "", null, "0", null, 0)));
            Assert.Equal("The parameter name existed already...", oDuplicate.Message);
            Exception oSecondEnable = Assert.Throws<Exception>(() => oNode.AddParameter(new DfxParameter("on", "Boolean", "", "0", "", "", 0, "RW", "1", null, "0", null, 0)));
            Assert.Equal("We can't have two Enable parameters in a node", oSecondEnable.Message);
            Assert.Single(oNode.Parameters);
        }

        [Fact]
        public void AnIntegerEnumTranslatesBetweenNamesAndValues()
        {
            // A value given as a number is shown as its enum name, so 1 becomes on, and
            // TranslateEnumValue gives the number back.
            DfxParameter oMode = Enum("mode", "Integer", "1", new SerializableDictionary<string, string> { { "off", "0" }, { "on", "1" }, { "auto", "0x2" } });

            Assert.Equal("on", oMode.Value.Value);
            Assert.Equal(new[] { "off", "on", "auto" }, oMode.GetEnums());
            Assert.Equal("1", oMode.TranslateEnumValue().Value);
            // Matching is by number, not text: 0x2 finds auto and 0x0 finds off, which is listed
            // as "0", while a number with no name comes back as hex, 9 as 0x9.
            oMode.Value = "0x2";
            Assert.Equal("auto", oMode.Value.Value);
            Assert.Equal(2u, oMode.ToBitData().ToUInt32());
            Assert.Equal("off", oMode.TranslateValueToEnum("0x0"));
            Assert.Equal("0x9", oMode.TranslateValueToEnum("9"));
            // An unknown name throws, and the value stays auto.
            Assert.Throws<Exception>(() => oMode.Value = "bogus");
            Assert.Equal("auto", oMode.Value.Value);
        }

        [Fact]
        public void ABitPositionEnumJoinsItsFlags()
        {
            // For BitPosition the value is names joined by |, and its number is their OR, so a
            // (0x1) | b (0x4) gives 5, and 0xc splits back into b|c.
            DfxParameter oFlags = Enum("flags", "BitPosition", "a|b", new SerializableDictionary<string, string> { { "a", "0x1" }, { "b", "0x4" }, { "c", "0x8" } });

            Assert.Equal(5UL, (ulong)oFlags.TranslateEnumValue());
            Assert.Equal("a|b", oFlags.TranslateValueToEnum("0x5"));
            oFlags.Value = "0xc";
            Assert.Equal("b|c", oFlags.Value.Value);
            Assert.Equal(12UL, oFlags.ToBitData().ToUInt64());
            // An unknown flag throws, whether it is set later or given at construction.
            Assert.Throws<Exception>(() => oFlags.Value = "a|z");
            Assert.Throws<Exception>(() => Enum("flags", "BitPosition", "z", new SerializableDictionary<string, string> { { "a", "0x1" } }));
        }
    }
}
