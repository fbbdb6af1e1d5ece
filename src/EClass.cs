/*
 * Nine serializable hook classes, with ALL declared last at value 8.
 */
using System;
namespace Intel.DAL.Services.DfxHooks
{
    [Serializable]
    public enum EClass
    {
        Trigger,
        Trace,
        NOA,
        Sequence,
        RunControl,
        CHAP,
        FIVR,
        HTMMEAPI,
        ALL
    }
}
