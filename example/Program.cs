/*
 * Builds a small hook tree in memory and wraps it in a composite and a resource collection. It
 * then drives the service through a short session: request and load a trigger hook, search by
 * predicate, and save the Trigger hooks to a temporary file. After that it changes a parameter,
 * restores it from the file and lists the resource names. Every step goes through the one service
 * object, and the subscriber is attached before the transitions so their events are printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Intel.DAL.Services.DfxHooks;

namespace Intel.DAL.Services.DfxHooks.Example
{
    /// <summary>
    /// Plays the debug layer's part: builds a small hook tree and its resources, starts the service
    /// and calls it.
    /// </summary>
    public static class Program
    {
        private static DfxHookNode _CreateNode(string strName, EClass eClass)
        {
            // AutoPath starts as the bare name, and AddChild prefixes it with the parent's path,
            // so trigger0 ends up as root.trigger0, the path that Find uses below.
            return new DfxHookNode { Name = strName, AutoPath = strName, Class = eClass };
        }

        public static void Main()
        {
            DfxHookNode oRoot = _CreateNode("root", EClass.ALL);
            DfxHookNode oTrigger = _CreateNode("trigger0", EClass.Trigger);
            // The enable text "1" marks this as the node's enable parameter, and AddParameter
            // refuses a second one on the same node.
            oTrigger.AddParameter(new DfxParameter("en", "Boolean", "enable", "0", "", "", 0, "RW", "1", null, "0", null, 0));
            DfxParameter oMode = new DfxParameter("mode", "Enum", "mode", "off", "", "", 1, "RW", "", null, "off", null, 1);
            // An Integer enum maps names to values, so the value is shown as a name such as "off"
            // and can be set by name or by number.
            oMode.AddEnum("Integer", new SerializableDictionary<string, string> { { "off", "0" }, { "on", "1" }, { "auto", "2" } });
            oTrigger.AddParameter(oMode);
            oRoot.AddChild(oTrigger);
            oRoot.AddChild(_CreateNode("trace0", EClass.Trace));

            List<DfxResource> oResources = new List<DfxResource>
            {
                new DfxResource("ctl", "32", "builder", "read", "write", ""),
                new DfxResource("ctl", "64", "builder", "read", "write", "")
            };
            DfxService oService = new DfxService(new DfxHookComposite(oRoot), new DfxResourceCollection(oResources, new Dictionary<string, string>()));
            oService.Subscribe(strEvent => Console.WriteLine("event: " + strEvent));

            IDfxHook oHook = oService.Find("root.trigger0");
            // Request must come before Load: loading a hook that is still Unloaded leaves it
            // Unloaded, so swapping these two calls would print Unloaded.
            oService.RequestDfxHook(oHook);
            oService.LoadDfxHook(oHook);
            Console.WriteLine("state of {0}: {1}", oHook.Path, oHook.eDfxState);

            // Searches below the root for names starting with tr in state loaded, so only
            // root.trigger0 prints, because trace0 was never requested or loaded.
            foreach (IDfxHook oFound in oService.GetHooksByPredicate("_findalldown(name=tr*&state=loaded)"))
                Console.WriteLine("found by predicate: " + oFound.Path);

            string strFile = Path.GetTempFileName();
            oService.SaveDfxHooks(EClass.Trigger, strFile);
            // Assigning text sets the enum by name, and Value.Value reads the name back as "auto".
            oHook.Parameters["mode"].Value = "auto";
            Console.WriteLine("mode changed to: " + oHook.Parameters["mode"].Value.Value);
            // Reads the file written above and puts back the saved values of the Trigger hooks, so
            // mode returns to "off".
            oService.RestoreDfxHooks(EClass.Trigger, strFile);
            Console.WriteLine("mode restored to: " + oHook.Parameters["mode"].Value.Value);
            File.Delete(strFile);

            Console.WriteLine("resources: " + string.Join(", ", oService.GetResourcesDictionary().Keys));
        }
    }
}
