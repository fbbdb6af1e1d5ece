/*
 * Four hook lifecycle states; DfxStates defines the moves between them.
 */
using System;
namespace Intel.DAL.Services.DfxHooks
{
    [Serializable]
    public enum EDfxState
    {
        Unloaded,
        Requested,
        Loaded,
        Released
    }
}
