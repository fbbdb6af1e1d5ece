///////////////////////////////////////////////////////////////
//  AsyncEvent.cs                                            //
//  Implementation of the Class AsyncEvent                   //
///////////////////////////////////////////////////////////////

using System;


namespace Intel.DAL.Services.DfxHooks
{               
    /// <summary>
    /// Serializable holder of a name and a response string. Only code in this assembly can
    /// construct one, since the sole constructor is internal, yet both properties have public
    /// setters.
    /// </summary>
    [Serializable]
    public class AsyncEvent
    {
        #region Properties
        public string Name { get; set; }
        public string Response { get; set; }
        #endregion
  
        #region Constructors
        internal AsyncEvent(string name, string response)
        {
            Name = name;
            Response = response;
        }
        #endregion
    } // end class AsyncEvent
}
