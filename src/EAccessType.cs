/*
 * Four serializable access kinds, numbered 0 to 3 in declaration order.
 */
using System;
namespace Intel.DAL.Services.DfxHooks
{
    [Serializable]
    public enum EAccessType
    {
        RW, RO, WO, RT
    }
}
