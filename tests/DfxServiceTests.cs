/*
 * Exercises the service over the six-node tree from HookTrees. It covers transitions and the
 * events they raise, and searches by state, class, name, path, id, node and predicate. It also
 * covers enable propagation, byte-array value snapshots, save and restore through a file, and
 * resource naming. xUnit creates the class anew for each test, so every test starts with a fresh
 * tree, service and event list. The tree is kept in a field so tests can open separate cursors on
 * it with At and see that the service changed those same nodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intel.DAL.Services.TargetTopology;
using Xunit;
using static Intel.DAL.Services.DfxHooks.Tests.HookTrees;

namespace Intel.DAL.Services.DfxHooks.Tests
{
    public class DfxServiceTests
    {
        private readonly DfxHookComposite _oTree = Build();
        private readonly DfxService _oService;
        private readonly List<string> _oEvents = new List<string>();

        public DfxServiceTests()
        {
            // The third name differs from the first only in case, so the collection renames it
            // CTL_duplicated0, as the last test checks.
            List<DfxResource> oResources = new[] { "ctl", "status", "CTL" }.Select(strName => new DfxResource(strName, "32", "builder", "read", "write", "")).ToList();
            _oService = new DfxService(_oTree, new DfxResourceCollection(oResources, new Dictionary<string, string>()));
            // Each transition reports a "path: action" string to this callback, in the order the
            // transitions are made.
            _oService.Subscribe(_oEvents.Add);
        }

        [Fact]
        public void TransitionsMoveTheLiveHookAndTellTheSubscribers()
        {
            IDfxHook oA1 = _oService.Find("root.a.a1");
            // Loading straight from Unloaded is refused without an exception, and the hook stays
            // Unloaded.
            _oService.LoadDfxHook(oA1);
            Assert.Equal(EDfxState.Unloaded, oA1.eDfxState);
            _oService.RequestDfxHook(oA1);
            _oService.LoadDfxHook(oA1);
            _oService.RequestDfxHook(_oService.Find("root.c"));
            // A cursor opened separately on the tree sees Loaded, so the service moved the shared
            // node and not a private copy of it.
            Assert.Equal(EDfxState.Loaded, At(_oTree, "root.a.a1").eDfxState);
            _oEvents.Clear();

            // Only Loaded hooks are reloaded: root.c is merely Requested, so the single event is
            // a1's load.
            _oService.ReloadHooks();
            Assert.Equal(new[] { "root.a.a1: load" }, _oEvents);
            Assert.Equal(EDfxState.Loaded, oA1.eDfxState);

            // Release from Loaded gives Released, and Unload from Released gives Unloaded, each
            // raising one event.
            _oService.ReleaseDfxHook(oA1);
            Assert.Equal(EDfxState.Released, oA1.eDfxState);
            _oService.UnloadDfxHook(oA1);
            Assert.Equal(EDfxState.Unloaded, oA1.eDfxState);
            Assert.Equal(new[] { "root.a.a1: load", "root.a.a1: release", "root.a.a1: unload" }, _oEvents);
        }

        [Fact]
        public void QueriesFindHooksByStateClassNamePathAndPredicate()
        {
            _oService.RequestDfxHook(_oService.Find("root.a.a2"));
            _oService.RequestDfxHook(_oService.Find("root.c"));

            // Results come back in tree order, as the joined paths show.
            Assert.Equal("root.a.a2 root.c", Paths(_oService.GetHooksByState(EDfxState.Requested)));
            Assert.Equal("root.a.a2 root.b", Paths(_oService.GetHooksByClass(EClass.Trace)));
            // ALL matches every node, all six, rather than naming a class of its own.
            Assert.Equal(6, _oService.GetHooksByClass(EClass.ALL).Count);
            Assert.Equal("root.c", Paths(_oService.GetHooksByClassAndState(EClass.NOA, EDfxState.Requested)));
            Assert.Equal("root.b.abc", Paths(_oService.GetDfxHooksByName("abc")));
            // The pattern is matched against whole paths with * as a wildcard, so root.a itself is
            // included and root.b is not.
            Assert.Equal("root.a root.a.a1 root.a.a2", Paths(_oService.GetHooksByPath("root.a*")));
            // Returns descendants only, never the parent that was passed in.
            Assert.Equal("root.a.a1 root.a.a2", Paths(_oService.FindAllNodesFromParent(_oService.Find("root.a"))));
            // Both conditions joined by & must hold: a1 fits the type pattern but is not
            // Requested, and root.c is Requested but lies outside root.a.
            Assert.Equal("root.a.a2", Paths(_oService.GetHooksByPredicate("_findalldown(state=requested&type=root.a*)")));
            // Without the leading underscore the expression is refused with a plain Exception.
            Assert.Throws<Exception>(() => _oService.GetHooksByPredicate("findalldown(name=a)"));
            Assert.Null(_oService.Find("root.x"));
        }

        [Fact]
        public void HooksAreFoundByIdIgnoringCaseAndPassingOverHooksWithNoId()
        {
            // A hook with a null Id must be skipped by the id searches below rather than stop
            // them.
            _oService.Find("root.a").Id = null;

            Assert.Equal("root.b", _oService.GetHookById("b").Path);
            // Ids are upper-case names and matching ignores case, so A*1 finds A1 and "b" finds B,
            // while | joins alternatives.
            Assert.Equal("root.a.a1 root.b", Paths(_oService.GetHooksByPredicate("_findalldown(id=b|id=A*1)")));
            Assert.Null(_oService.GetHookById("x"));
        }

        [Fact]
        public void HooksAreFoundByTheNodeTheyAreBoundToOrWhoseNameTheirTypeMatches()
        {
            LNode oCore = new LNode { Name = "core0" };
            _oService.Find("root.a.a1").LNodeReference = oCore;
            _oService.Find("root.c").LNodeReference = new LNode { Name = "uncore" };
            // Type holds a regular expression that is tested against the name of a node passed to
            // GetSupportedDfxHooks.
            At(_oTree, "root.b").Current.Type = "^core[0-9]$";
            At(_oTree, "root.c").Current.Type = "uncore";

            Assert.Equal("root.a.a1", Paths(_oService.GetHooksByNode(oCore)));
            // A hook counts as supported when it is bound to a node: a1 is the only bound Trigger
            // hook, and ALL adds the bound NOA hook root.c.
            Assert.Equal("root.a.a1", Paths(_oService.GetSupportedDfxHooks(EClass.Trigger)));
            Assert.Equal("root.a.a1 root.c", Paths(_oService.GetSupportedDfxHooks(EClass.ALL)));
            // Given a Node, hooks are chosen by matching its name against their Type, so core3
            // fits ^core[0-9]$ on root.b.
            Assert.Equal("root.b", Paths(_oService.GetSupportedDfxHooks(new Node { Name = "core3" })));
            // The anchors stop a two-digit name such as core10 from matching.
            Assert.False(_oService.EvaluateRegularExpression("core10", "^core[0-9]$"));
        }

        [Fact]
        public void EnablingAHookSetsEveryHookBelowIt()
        {
            // Enabling root.a sets Enabled on it and on both of its children, and root, b, abc and
            // c stay false.
            _oService.UpdateHooksEnableState(_oService.Find("root.a"), true);
            Assert.Equal("root.a root.a.a1 root.a.a2", Paths(_oService.GetHooksByClass(EClass.ALL).Where(oHook => oHook.Enabled)));

            IDfxHook oA = _oService.Find("root.a");
            oA.Enabled = false;
            // With root.a now false, this returns false and clears Enabled on everything below
            // root.a.
            Assert.False(_oService.UpdateHooksToTrueOrFalse(oA));
            Assert.DoesNotContain(_oService.GetHooksByClass(EClass.ALL), oHook => oHook.Enabled);
        }

        [Fact]
        public void AppliedHookValuesBringBackWhatWasSerialized()
        {
            IDfxHook oA1 = _oService.Find("root.a.a1");
            // The first snapshot covers the whole tree and the second only a1, both taken before
            // the changes below.
            byte[] ai1All = _oService.SerializeHooks();
            byte[] ai1A1 = _oService.SerializeHooks("root.a.a1");
            oA1.Parameters["mode"].Value = "auto";
            oA1.Enabled = true;

            // Applying the snapshot writes the values and enable flags back into the live hooks,
            // so mode returns to on and Enabled to false.
            Assert.True(_oService.ApplyHookValues(ai1All));
            Assert.Equal("on", oA1.Parameters["mode"].Value.Value);
            Assert.False(oA1.Enabled);

            oA1.Parameters["mode"].Value = "off";
            // Once a2 is removed, the full snapshot names a hook the tree lacks, so applying it
            // returns false, yet a1's mode is still written back to on.
            At(_oTree, "root.a").Current.RemoveChild(At(_oTree, "root.a.a2").Current);
            Assert.False(_oService.ApplyHookValues(ai1All));
            Assert.Equal("on", oA1.Parameters["mode"].Value.Value);
            Assert.True(_oService.ApplyHookValues(ai1A1));
        }

        [Fact]
        public void SavedHooksOfAClassAndStateAreRestoredFromTheFile()
        {
            string strFile = Path.GetTempFileName();
            IDfxHook oA1 = _oService.Find("root.a.a1");
            try
            {
                // Saves only Trigger hooks in state Unloaded, which here are root.a and root.a.a1.
                _oService.SaveDfxHooks(EClass.Trigger, EDfxState.Unloaded, strFile);
                oA1.Parameters["en"].Value = "1";
                // Restore filters by class and state as well, so asking for Loaded restores
                // nothing and en stays true.
                Assert.Empty(_oService.RestoreDfxHooks(EClass.Trigger, EDfxState.Loaded, strFile));
                Assert.Equal("true", oA1.Parameters["en"].Value.Value);
                Assert.Equal("root.a root.a.a1", Paths(_oService.RestoreDfxHooks(EClass.Trigger, EDfxState.Unloaded, strFile)));
                Assert.Equal("false", oA1.Parameters["en"].Value.Value);

                _oService.SaveDfxHooks(EClass.ALL, strFile);
                oA1.Parameters["en"].Value = "1";
                // The file holds no FIVR hook, so nothing is restored, while ALL restores all six.
                Assert.Empty(_oService.RestoreDfxHooks(EClass.FIVR, strFile));
                Assert.Equal(6, _oService.RestoreDfxHooks(EClass.ALL, strFile).Count);
                Assert.Equal("false", oA1.Parameters["en"].Value.Value);
            }
            finally
            {
                File.Delete(strFile);
            }
        }

        [Fact]
        public void ResourcesAreServedByNameWithTheirDuplicates()
        {
            // The renamed duplicate keeps its own case and gains the suffix, and the keys come
            // back in the order the resources were given.
            Assert.Equal(new[] { "ctl", "status", "CTL_duplicated0" }, _oService.GetResourcesDictionary().Keys);
            // Lookup by name ignores case, and a missing name gives null rather than an exception.
            Assert.Equal("status", _oService.GetResource("STATUS").Name);
            Assert.Null(_oService.GetResource("missing"));
            Assert.Equal(new[] { "CTL_duplicated0" }, _oService.GetDuplicatedResources());
        }
    }
}
