/*
 * Six serializable value kinds, with Integer as the default value 0.
 */
using System;
namespace Intel.DAL.Services.DfxHooks
{
    [Serializable]
    public enum EEnumType
    {
        Integer,
        Long,
        Percentage,
        BitPosition,
        Boolean,
        BitData
    }
}
