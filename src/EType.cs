/*
 * Eight serializable value kinds, including a String kind and an IStateNav kind.
 */
using System;
namespace Intel.DAL.Services.DfxHooks
{
    [Serializable]
    public enum EType
    {
        Integer,
        Long,
        Boolean,
        Enum,
        Percentage,
        BitData,
        String,
        IStateNav
    }
}
