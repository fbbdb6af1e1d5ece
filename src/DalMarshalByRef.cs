/*
 * Serializable base that gives derived types marshal-by-reference behaviour across application
 * domains.
 */
using System;

namespace Intel.DAL.Services.DfxHooks
{
    [Serializable]
    public class DalMarshalByRef : MarshalByRefObject
    {
        public DalMarshalByRef()
        {
        }
    }
}
