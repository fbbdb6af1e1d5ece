///////////////////////////////////////////////////////////////
//  DfxStates.cs                                             //
//  Implementation of the Class DfxStates                    //
///////////////////////////////////////////////////////////////
using System;

namespace Intel.DAL.Services.DfxHooks
{
    /// <summary>
    /// Implements IDfxState as a transition table. Each method takes a state supplied by the caller
    /// rather than reading it from the hook. It writes the resulting state to the hook given at
    /// construction, and leaves the hook untouched where the table has no change.
    /// </summary>
    [Serializable]
    public class DfxStates : IDfxState
    {
        #region Private Member Variables

        #region Variables
        /// <summary>
        /// The hook whose eDfxState every transition writes; it is assigned only in the
        /// constructor.
        /// </summary>
        private IDfxHook _dfxHook;
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// There is no null check here, so a null hook fails only when a transition actually writes
        /// to it.
        /// </summary>
        public DfxStates(IDfxHook dfxHook)
        {
            _dfxHook = dfxHook;
        } // End constructor
        #endregion

        #region Interface Functions from IDfxState

        // Request
        public void request(EDfxState _dfxState)
        {
            // Request moves Unloaded, Released and Loaded to Requested; Requested stays as it is.
            switch (_dfxState)
            {
                case EDfxState.Unloaded: _dfxHook.eDfxState = EDfxState.Requested; break;
                case EDfxState.Released: _dfxHook.eDfxState = EDfxState.Requested; break;
                case EDfxState.Loaded: _dfxHook.eDfxState = EDfxState.Requested; break;
                case EDfxState.Requested: break;
                // Only values outside the four EDfxState members, such as (EDfxState)9, reach this
                // default and throw.
                default: throw new Exception(string.Format("The specified {0} state is not valid, please check that you are using the appropriate enum", _dfxState));
            }         
        } // End request

        // Release
        public void release(EDfxState _dfxState)
        {
            // Release sends Requested back to Unloaded and turns Loaded into Released; Unloaded
            // and Released are unchanged.
            switch (_dfxState)
            {
                case EDfxState.Unloaded: break;
                case EDfxState.Released: break;
                case EDfxState.Requested: _dfxHook.eDfxState = EDfxState.Unloaded; break;
                case EDfxState.Loaded: _dfxHook.eDfxState = EDfxState.Released; break;
                default: throw new Exception(string.Format("The specified {0} state is not valid, please check that you are using the appropriate enum", _dfxState));
            }           
        } // End release

        // Load
        public void load(EDfxState _dfxState)
        {
            // Only Requested can be loaded; every other state is left as it is.
            switch (_dfxState)
            {
                case EDfxState.Unloaded: break;
                case EDfxState.Loaded: break;
                case EDfxState.Released: break;
                case EDfxState.Requested: _dfxHook.eDfxState = EDfxState.Loaded; break;
                default: throw new Exception(string.Format("The specified {0} state is not valid, please check that you are using the appropriate enum", _dfxState));
            }            
        } // End load

        // Unload
        public void unload(EDfxState _dfxState)
        {
            // Unload steps back one stage: Loaded returns to Requested, and Released returns to
            // Unloaded.
            switch (_dfxState)
            {
                case EDfxState.Unloaded: break;
                case EDfxState.Loaded: _dfxHook.eDfxState = EDfxState.Requested; break;
                case EDfxState.Requested: break;
                case EDfxState.Released: _dfxHook.eDfxState = EDfxState.Unloaded; break;
                default: throw new Exception(string.Format("The specified {0} state is not valid, please check that you are using the appropriate enum", _dfxState));
            }           
        } // End unload
        #endregion
    } // End class DfxStates
}
