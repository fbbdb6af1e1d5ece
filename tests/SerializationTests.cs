/*
 * Checks that hooks and their parts survive a trip through the service's formatter. SerializeHooks
 * on a path gives bytes that _DeserializeHooks turns back into hooks carrying names, paths,
 * parameters, enums and calls. The second test checks that null members of a parameter, a call and
 * a resource written alone come back null.
 */
using System.IO;
using System.Linq;
using Xunit;
using static Intel.DAL.Services.DfxHooks.Tests.HookTrees;

namespace Intel.DAL.Services.DfxHooks.Tests
{
    public class SerializationTests
    {
        [Fact]
        public void AHookTreeRoundTripsThroughTheSurrogates()
        {
            // Serializing hooks needs no resources, so the resource collection is null.
            DfxService oService = new DfxService(Build(), null);

            IDfxHook oRead = DfxService._DeserializeHooks(oService.SerializeHooks("root.a.a1")).Single();
            Assert.Equal("a1", oRead.Name);
            // The hook read back keeps its full path, even though only a1 was serialized.
            Assert.Equal("root.a.a1", oRead.Path);
            DfxParameter oEnable = oRead.Parameters["en"];
            DfxParameter oMode = oRead.Parameters["mode"];
            Assert.Equal("false", oEnable.Value.Value);
            Assert.True(oEnable.IsEnableParameter);
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { oEnable.Sequence, oEnable.ProcParamPosition, oMode.Sequence, oMode.ProcParamPosition });
            Assert.Equal("on", oMode.Value.Value);
            // After the trip the enum names come back in the reverse of the order they were added.
            Assert.Equal(new[] { "auto", "on", "off" }, oMode.GetEnums());
            Assert.Equal("1", oMode.TranslateEnumValue().Value);
            DfxCall oCall = oMode.Calls.Single();
            Assert.Equal(new[] { "write", "ctl", "2" }, new[] { oCall.Name, oCall.ResourceName, oCall.Length });
            Assert.Equal(ECallScopeType.AllCores, oCall.Scope);
            // The hook read back can still move to root.b.abc, so the whole tree was written, not
            // only a1.
            Assert.True(oRead.MoveToNode("root.b.abc"));
            Assert.Equal("root.b.abc", oRead.Path);
        }

        [Fact]
        public void NullMembersOfAParameterCallAndResourceComeBackNull()
        {
            DfxHookComposite oTree = Build();
            DfxParameter oNote = new DfxParameter("note", "String", "", "", "", "", 5, "RW", "", null, "", "", 6);
            // Each cast picks the string setter, so each of these values is set to null.
            oNote.DefaultValue = (string)null;
            oNote.Value = (string)null;
            oNote.ReadValue = (string)null;
            oNote.AddCall(new DfxCall());
            At(oTree, "root.c").Current.AddParameter(oNote);

            DfxParameter oRead = DfxService._DeserializeHooks(new DfxService(oTree, null).SerializeHooks("root.c")).Single().Parameters["note"];
            Assert.Null(oRead.Value);
            Assert.Null(oRead.DefaultValue);
            Assert.Null(oRead.ReadValue);
            Assert.Null(oRead.Calls.Single().Builder);

            using (MemoryStream oStream = new MemoryStream())
            {
                // Each direction uses a fresh formatter, and a resource with only a name set comes
                // back with its other members null.
                DfxService._CreateFormatter().Serialize(oStream, new DfxResource { Name = "ctl" });
                oStream.Position = 0;
                DfxResource oResource = (DfxResource)DfxService._CreateFormatter().Deserialize(oStream);
                Assert.Equal("ctl", oResource.Name);
                Assert.Null(oResource.Snl);
            }
        }
    }
}
