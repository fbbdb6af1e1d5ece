/*
 * Eight serializable scope values, from Current at 0 through AllSiblingProcessors at 7.
 */
using System;
namespace Intel.DAL.Services.DfxHooks
{
    [Serializable]
    public enum ECallScopeType
    {
        Current,
        CurrentCore,
        AllSiblingThreads,
        AllCores,
        FirstThread,
        Uncore,
        AllProcessors,
        AllSiblingProcessors
    }
}
