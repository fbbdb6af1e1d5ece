/*
 * Three dependency kinds that HooksDependency parses case-insensitively from text.
 */
using System;
namespace Intel.DAL.Services.DfxHooks
{
    [Serializable]
    public enum EDependencyType
    {
        Excludes,
        Precedes,
        Succeeds
    }
}
