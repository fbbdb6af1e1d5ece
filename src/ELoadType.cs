/*
 * Seven serializable load moments; IDfxHook exposes lists of them for loading and for unloading.
 */
using System;
namespace Intel.DAL.Services.DfxHooks
{
    [Serializable]
    public enum ELoadType
    {
        Immediate,
        Probemodeexit,
        Probemodeentry,
        Afterboot,
        Reset,
        FivrExit,
        EarExit
    }
}
