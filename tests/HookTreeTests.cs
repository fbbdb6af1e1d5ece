/*
 * Tests the tree and its cursor, where DfxHookComposite is a movable position over shared
 * DfxHookNode objects and Clone gives a second cursor on the same nodes. It covers path building
 * in AddChild and moves among parent, siblings and children. It also covers sibling links after
 * removal, the Select search families, and the transition state table. The last test checks that a
 * transition acts on the node where the cursor used for it stands.
 */
using System;
using Xunit;
using static Intel.DAL.Services.DfxHooks.Tests.HookTrees;

namespace Intel.DAL.Services.DfxHooks.Tests
{
    public class HookTreeTests
    {
        [Fact]
        public void AddChildPrefixesPathsAndTheCursorMovesAroundTheTree()
        {
            DfxHookComposite oTree = Build();
            // Each path is the parent's path plus the node's name, set when AddChild runs.
            Assert.Equal("root.a root.b root.c", Paths(oTree.GetChildrenNavs()));
            Assert.Equal("root.b.abc", At(oTree, "root.b.abc").Path);

            // MoveToNode takes a full path starting at the root.
            Assert.True(oTree.MoveToNode("root.a.a2"));
            Assert.Equal("a2", oTree.Name);
            Assert.True(oTree.MoveToPrevioussibling());
            // a1 is the first child, so there is no previous sibling, and the failed move leaves
            // the cursor on a1.
            Assert.False(oTree.MoveToPrevioussibling());
            Assert.Equal("a1", oTree.Name);
            Assert.True(oTree.MoveToParent());
            Assert.True(oTree.MovetToNextsibling());
            Assert.True(oTree.MoveToFirstChild());
            Assert.Equal("root.b.abc", oTree.Path);
            // abc has no children, so the move fails and the cursor stays put; the failed
            // MoveToNode below also leaves it on abc.
            Assert.False(oTree.MoveToFirstChild());
            Assert.False(oTree.MoveToNode("root.b.x"));
            Assert.Equal("abc", oTree.Name);

            Assert.True(oTree.MoveToRoot());
            Assert.True(oTree.IsRoot);
            Assert.False(oTree.MoveToParent());
            // Child indexes start at zero, so 2 is c and 3 is past the end.
            Assert.True(oTree.MoveToChild(2));
            Assert.Equal("c", oTree.Name);
            oTree.MoveToRoot();
            Assert.False(oTree.MoveToChild(3));
            // MoveToChild by name is case-sensitive and fails for "A", while the Children
            // dictionary finds root.a under "A".
            Assert.False(oTree.MoveToChild("A"));
            Assert.Equal("root.a", oTree.Children["A"].Path);
        }

        [Fact]
        public void ASubtreeBuiltFirstTakesThePathOfWhereItIsAdded()
        {
            DfxHookComposite oTree = Build();
            DfxHookComposite oSubtree = new DfxHookComposite(Node("x"));
            oSubtree.Current.AddChild(Node("y"));
            // Attaching rewrites paths through the whole subtree, including y, which was added
            // before the subtree had a parent.
            At(oTree, "root.c").AddDfxHookChild(oSubtree);

            Assert.True(oTree.MoveToNode("root.c.x.y"));
            Assert.Equal("root.c.x.y", oTree.Path);
        }

        [Fact]
        public void RemoveChildLinksTheSiblingsOnEitherSide()
        {
            DfxHookComposite oTree = Build();
            DfxHookNode oRoot = oTree.Current;
            DfxHookNode oA = oRoot.ChildrenNavs[0], oB = oRoot.ChildrenNavs[1], oC = oRoot.ChildrenNavs[2];

            // Removing the middle child links a and c to each other, and removing an end child
            // clears the neighbour's link on that side.
            oRoot.RemoveChild(oB);
            Assert.Same(oC, oA.Nextsibling);
            Assert.Same(oA, oC.Previoussibling);
            oRoot.RemoveChild(oA);
            Assert.Null(oC.Previoussibling);
            // Re-added, b goes after c, so removing it again clears c's Nextsibling.
            oRoot.AddChild(oB);
            oRoot.RemoveChild(oB);
            Assert.Null(oC.Nextsibling);
            Assert.Equal("root.c", Paths(oTree.GetChildrenNavs()));
        }

        /// <summary>
        /// Search families by example: plain find stops below a match, so root.a hides a1 and a2;
        /// findfirst gives one result; up lists ancestors nearest first. In expressions, &amp;
        /// binds tighter than |, so the b&amp;id=a case finds only c.
        /// </summary>
        [Theory]
        [InlineData("root", "_findalldown(name=a*)", "root.a root.a.a1 root.a.a2 root.b.abc")]
        [InlineData("root", "_findalldown(name=a*c)", "root.b.abc")]
        [InlineData("root", "_findalldown(name=b*)", "root.b")]
        [InlineData("root", "_findalldown(type=root.a.*)", "root.a.a1 root.a.a2")]
        [InlineData("root", "_findalldown(id=A*1)", "root.a.a1")]
        [InlineData("root", "_findalldown(id=c)", "root.c")]
        [InlineData("root", "_findalldown(name=c|name=b)", "root.b root.c")]
        [InlineData("root", "_findalldown(name=b&id=a|name=c)", "root.c")]
        [InlineData("root", "_findalldown(state=requested&name=a*)", "root.a.a1")]
        [InlineData("root", "_finddown(name=a*)", "root.a root.b.abc")]
        [InlineData("root", "_findfirstdown(name=a*)", "root.a")]
        [InlineData("root.a.a1", "_findallup(name=*)", "root.a root")]
        [InlineData("root.a.a1", "_findfirstup(name=root)", "root")]
        [InlineData("root.a.a1", "_findallupdown(name=a*)", "root.a root.a.a2 root.b.abc")]
        [InlineData("root.a.a1", "_findupdown(name=a*)", "root.a root.a.a2")]
        [InlineData("root.b.abc", "_findfirstupdown(name=a*)", "root.a")]
        public void SelectRunsTheSearchFamilies(string strFrom, string strExpression, string strFound)
        {
            DfxHookComposite oTree = Build();
            // Makes a1 the only Requested hook, for the state=requested case.
            At(oTree, "root.a.a1")._request();
            DfxHookComposite oFrom = At(oTree, strFrom);

            Assert.Equal(strFound, Paths(oFrom.Select(strExpression)));
            // Select must leave the cursor where it started.
            Assert.Equal(strFrom, oFrom.Path);
        }

        [Theory]
        [InlineData("findalldown(name=a)")]
        [InlineData("_findeverything(name=a)")]
        public void SelectRefusesAnInvalidExpression(string strExpression)
        {
            // A missing underscore or an unknown family name both throw a plain Exception.
            Assert.Throws<Exception>(() => Build().Select(strExpression));
        }

        [Fact]
        public void TransitionsFollowTheStateTable()
        {
            // State table: Load only from Requested; Unload goes from Loaded to Requested and from
            // Released to Unloaded; Release goes from Loaded to Released and from Requested to
            // Unloaded.
            DfxHookComposite oHook = At(Build(), "root.b");
            oHook._load();
            Assert.Equal(EDfxState.Unloaded, oHook.eDfxState);
            oHook._request();
            oHook._load();
            Assert.Equal(EDfxState.Loaded, oHook.eDfxState);
            oHook._unload();
            Assert.Equal(EDfxState.Requested, oHook.eDfxState);
            oHook._load();
            oHook._release();
            Assert.Equal(EDfxState.Released, oHook.eDfxState);
            oHook._request();
            oHook._release();
            Assert.Equal(EDfxState.Unloaded, oHook.eDfxState);
            // Sets the state directly, bypassing the table, to reach Released for the last case.
            oHook.eDfxState = EDfxState.Released;
            oHook._unload();
            Assert.Equal(EDfxState.Unloaded, oHook.eDfxState);
        }

        [Fact]
        public void ATransitionChangesTheHookOfTheCursorItIsMadeThrough()
        {
            DfxHookComposite oTree = Build();
            // The clone moves on its own but shares the nodes, so requesting at root.b changes
            // that node and not the root where the original stands.
            DfxHookComposite oClone = (DfxHookComposite)oTree.Clone();
            oClone.MoveToNode("root.b");
            oClone._request();
            Assert.Equal(EDfxState.Unloaded, oTree.eDfxState);
            Assert.Equal(EDfxState.Requested, At(oTree, "root.b").eDfxState);

            DfxHookComposite oA1 = At(oTree, "root.a.a1");
            // Select returns cursors standing on the nodes it found, so these requests change
            // root.a and root, and not a1.
            oA1.Select("_findallup(name=a)")[0]._request();
            oA1.Select("_findfirstup(name=root)")[0]._request();
            Assert.Equal(EDfxState.Unloaded, oA1.eDfxState);
            Assert.Equal(EDfxState.Requested, At(oTree, "root.a").eDfxState);
            Assert.Equal(EDfxState.Requested, oTree.eDfxState);

            // A composite created without a node still holds a state and accepts a request.
            DfxHookComposite oNew = new DfxHookComposite();
            oNew._request();
            Assert.Equal(EDfxState.Requested, oNew.eDfxState);
        }
    }
}
