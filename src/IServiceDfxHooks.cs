/*
 * Declares the service surface for managing hooks as a whole. It moves a single hook through
 * request, release, load and unload, and updates whether hooks are enabled. It saves and restores
 * hooks by class, optionally narrowed by state, and packs them into byte arrays or applies binary
 * data back. It looks hooks up by state, class, device node, path, predicate, id or name, exposes
 * the resource table, and offers a string-based notification channel set up through Subscribe.
 */
using System;
using System.Collections.Generic;
using Intel.DAL.Services.TargetTopology;

namespace Intel.DAL.Services.DfxHooks
{
    public interface IServiceDfxHooks
    {
        void RequestDfxHook(IDfxHook dfxHook);
        void ReleaseDfxHook(IDfxHook dfxHook);
        void LoadDfxHook(IDfxHook dfxHook);
        void UnloadDfxHook(IDfxHook dfxHook);
        // The below method is added, to set trigger/tracehook in complete PC to enabled/disabled during the start of the testLoop context.
        void UpdateHooksEnableState(IDfxHook dfxHook, bool bUpdateTrueOrFalse);

        bool UpdateHooksToTrueOrFalse(IDfxHook oDfxHook);

        /// <summary>
        /// Of the two overloads, the one with an EDfxState parameter narrows the save to hooks in
        /// that state.
        /// </summary>
        void SaveDfxHooks(EClass eHookClass, EDfxState eHookState, string strFileName);
        void SaveDfxHooks(EClass eHookClass, string strFileName);
        /// <summary>
        /// Both overloads return a byte array; ApplyHookValues takes a byte array and reports its
        /// result as a bool.
        /// </summary>
        byte[] SerializeHooks();
        byte[] SerializeHooks(string DfxHook);
        bool ApplyHookValues(byte[] ai1BinaryData);
        List<IDfxHook> RestoreDfxHooks(EClass eHookClass, EDfxState eHookState, string strFileName);
        List<IDfxHook> RestoreDfxHooks(EClass eHookClass, string strFileName);
        List<IDfxHook> GetHooksByState(EDfxState eDfxState);
        List<IDfxHook> GetHooksByClass(EClass eClass);
        List<IDfxHook> GetHooksByNode(Node deviceNode);
        List<IDfxHook> GetHooksByPath(string strHookPath);
        List<IDfxHook> GetHooksByPredicate(string strPredicate);
        IDfxHook GetHookById(string strHookId);

        List<IDfxHook> GetHooksByClassAndState(EClass eClass, EDfxState dfxState);
        List<IDfxHook> GetDfxHooksByName(string strHookName);
        List<IDfxHook> FindAllNodesFromParent(IDfxHook currentNode);
        void ReloadHooks();
        List<IDfxHook> GetSupportedDfxHooks(EClass eClass);
        List<IDfxHook> GetSupportedDfxHooks(Node deviceNode);
        IDfxHook Find(string strHookPath);
        SerializableDictionary<string, DfxResource> GetResourcesDictionary();
        DfxResource GetResource(string strResourceName);

        //Subscribe method
        void Subscribe(Action<string> notifier);
        void PublishHookEvent(string HookPath, string action);
        List<string> GetDuplicatedResources();
        bool EvaluateRegularExpression(string strDevice, string strCondition);
    }
}
