/*
 * Three serializable load positions; the lowercase member empty is the default value 0.
 */
using System;
namespace Intel.DAL.Services.DfxHooks
{
    [Serializable]
    public enum EGlobalLoadPosition
    {
        empty,
        SetupEpilogue,
        SetupPrologue
    }
}
