/*
 * Checks a hook's own data apart from the tree shape. This covers load and unload timings,
 * prologue and epilogue calls, and dependencies grouped by type. It also covers call scope
 * parsing, resource width, renaming of repeated resource names, and the load-type short-name
 * table. Each test builds its own objects, so no state is shared between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static Intel.DAL.Services.DfxHooks.Tests.HookTrees;

namespace Intel.DAL.Services.DfxHooks.Tests
{
    public class HookDataTests
    {
        [Fact]
        public void AHookHoldsItsTimingsCallsAndDependenciesByType()
        {
            DfxHookNode oNode = Node("h");
            oNode.AddLoadTypes(ELoadType.Reset);
            oNode.AddUnloadTypes(ELoadType.Immediate);
            // The scope text allcores is read ignoring case and becomes AllCores.
            oNode.AddLoadPrologue(new DfxCall("arm", "ctl", "builder", "0", "1", "allcores", "1"));
            oNode.AddUnloadEpilogue(new DfxCall("disarm", "ctl", "builder", "0", "1", "Current", "0"));
            // Dependency types are parsed ignoring case, so excludes and EXCLUDES land in one list
            // in the order added, and an unknown type such as follows throws ArgumentException.
            oNode.AddDependency("excludes", "root.b");
            oNode.AddDependency("Precedes", "root.c");
            oNode.AddDependency("EXCLUDES", "root.c");
            IDfxHook oHook = new DfxHookComposite(oNode);

            Assert.Equal(ELoadType.Reset, oHook.eLoadTypes.Single());
            Assert.Equal(ECallScopeType.AllCores, oHook.LoadPrologueResources.Single().Scope);
            Assert.Equal("disarm", oHook.UnloadEpilogueResources.Single().Name);
            Assert.Equal(new[] { "root.b", "root.c" }, oHook.GetDependencies(EDependencyType.Excludes).Select(oDependency => oDependency.Path));
            Assert.Empty(oHook.GetDependencies(EDependencyType.Succeeds));
            Assert.Throws<ArgumentException>(() => oNode.AddDependency("follows", "root.b"));
        }

        [Fact]
        public void ACallWithAnUnknownScopeThrowsNamingTheCall()
        {
            // An unrecognised scope throws, and the message names both the call and the scope
            // text.
            Exception oError = Assert.Throws<Exception>(() => new DfxCall("arm", "ctl", "builder", "0", "1", "everywhere", "1"));
            Assert.Contains("arm", oError.Message);
            Assert.Contains("everywhere", oError.Message);
        }

        [Fact]
        public void AResourceTakesItsWidthFromItsSize()
        {
            // The size text is the bit width, here 12 bits, and text that is not a number throws.
            Assert.Equal(12, new DfxResource("ctl", "12", "builder", "read", "write", "").Value.BitSize);
            Assert.Throws<Exception>(() => new DfxResource("ctl", "wide", "builder", "read", "write", ""));
        }

        [Fact]
        public void RepeatedResourceNamesGetARunningDuplicatedSuffix()
        {
            List<DfxResource> oResources = new[] { "A", "a", "B", "b" }.Select(strName => new DfxResource(strName, "8", "builder", "read", "write", "")).ToList();
            DfxResourceCollection oCollection = new DfxResourceCollection(oResources, new Dictionary<string, string>());

            // Names are compared ignoring case, and each repeat gets _duplicated plus a counter
            // shared across all names, so b gets 1 rather than 0; lookup by key ignores case too.
            Assert.Equal(new[] { "A", "a_duplicated0", "B", "b_duplicated1" }, oCollection.Resources.Keys);
            Assert.Same(oResources[1], oCollection.Resources["A_DUPLICATED0"]);
        }

        [Fact]
        public void LoadTypeDfx2ThGivesTheShortNamesAndRefusesATypeOutsideTheTable()
        {
            // Probemodeexit maps to three short names, and a value outside the table throws
            // KeyNotFoundException rather than giving an empty result.
            Assert.Equal(new[] { "pmexit", "pmexitsticky", "pm" }, Utils.LoadTypeDfx2Th(ELoadType.Probemodeexit));
            Assert.Equal(new[] { "pmentry" }, Utils.LoadTypeDfx2Th(ELoadType.Probemodeentry));
            Assert.Throws<KeyNotFoundException>(() => Utils.LoadTypeDfx2Th((ELoadType)99));
        }
    }
}
