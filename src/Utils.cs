/*
 * Translates hook load types into the short names used for them elsewhere.
 */
using System.Collections.Generic;

namespace Intel.DAL.Services.DfxHooks
{
    public static class Utils
    {
        /// <summary>
        /// Probemodeexit has three names; every other listed type has one.
        /// </summary>
        private static readonly Dictionary<ELoadType, string[]> ConversionTable =
            new Dictionary<ELoadType, string[]>() {
                    { ELoadType.Immediate, new[] { "imm" } },
                    { ELoadType.Probemodeexit, new[] { "pmexit", "pmexitsticky", "pm" } }, 
                    { ELoadType.Probemodeentry, new[] { "pmentry" } },
                    { ELoadType.Afterboot, new[] { "afterboot" } },
                    { ELoadType.Reset, new[] { "reset" } },
                    { ELoadType.FivrExit, new[] { "fivrexit" } },
                    { ELoadType.EarExit, new[] { "earexit" } }
                };


        public static string[] LoadTypeDfx2Th(ELoadType dfxHooksLoadType)
        {
            // Returns the table's own array, and a load type missing from the table throws
            // KeyNotFoundException.
            return ConversionTable[dfxHooksLoadType];
        }
    }
}
