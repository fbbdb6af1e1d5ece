using System.Collections.Generic;
using System.Linq;

namespace Intel.DAL.Services.DfxHooks.Tests
{
    /// <summary>
    /// Builds the trees the tests run on, as the host builds them: each node carries its own name
    /// as its path, and AddChild prefixes it with the parent's.
    /// </summary>
    internal static class HookTrees
    {
        internal static DfxHookNode Node(string strName, EClass eClass = EClass.Trigger)
        {
            return new DfxHookNode { Name = strName, AutoPath = strName, Class = eClass, Id = strName.ToUpper() };
        }

        /// <summary>
        /// root(a(a1, a2), b(abc), c), with a and a1 Trigger, a2 and b Trace, abc and c NOA. a1 has
        /// a Boolean enable parameter "en" and an Integer enum parameter "mode" with a call.
        /// </summary>
        internal static DfxHookComposite Build()
        {
            DfxHookNode oRoot = Node("root");
            DfxHookNode oA = Node("a");
            DfxHookNode oA1 = Node("a1");
            oA1.AddParameter(new DfxParameter("en", "Boolean", "enable", "0", "", "", 1, "RW", "1", null, "0", null, 2));
            DfxParameter oMode = Enum("mode", "Integer", "on", new SerializableDictionary<string, string> { { "off", "0" }, { "on", "1" }, { "auto", "2" } });
            oMode.AddCall("write", "ctl", "builder", "0", "2", "AllCores", "1");
            oA1.AddParameter(oMode);
            oA.AddChild(oA1);
            oA.AddChild(Node("a2", EClass.Trace));
            oRoot.AddChild(oA);
            DfxHookNode oB = Node("b", EClass.Trace);
            oRoot.AddChild(oB);
            oB.AddChild(Node("abc", EClass.NOA));
            oRoot.AddChild(Node("c", EClass.NOA));
            return new DfxHookComposite(oRoot);
        }

        internal static DfxParameter Enum(string strName, string strEnumType, string strValue, SerializableDictionary<string, string> oEnums)
        {
            DfxParameter oParameter = new DfxParameter(strName, "Enum", "", "0", "", "", 3, "RW", "", null, strValue, null, 4);
            oParameter.AddEnum(strEnumType, oEnums);
            return oParameter;
        }

        internal static string Paths(IEnumerable<IDfxHook> oHooks)
        {
            return string.Join(" ", oHooks.Select(oHook => oHook.Path));
        }

        /// <summary>
        /// A second cursor on the same tree, moved to that path.
        /// </summary>
        internal static DfxHookComposite At(DfxHookComposite oTree, string strPath)
        {
            DfxHookComposite oCursor = (DfxHookComposite)oTree.Clone();
            oCursor.MoveToNode(strPath);
            return oCursor;
        }
    }
}
