///////////////////////////////////////////////////////////////
//  HooksDependency.cs                                       //
//  Implementation of the Class HooksDependency              //
///////////////////////////////////////////////////////////////

using System;


namespace Intel.DAL.Services.DfxHooks
{
    /// <summary>
    /// A dependency record that pairs an EDependencyType with a path string.
    /// </summary>
    [Serializable]
    public class HooksDependency
    {
        #region Properties
        public EDependencyType DependencyType { get; set; }
        public string Path { get; set; }
        #endregion

        #region Constructor 
        public HooksDependency(string type, string path)
        {
            // Enum.Parse ignores case, so "precedes" gives Precedes. Text that names no member
            // throws ArgumentException, and null throws ArgumentNullException.
            DependencyType = (EDependencyType)Enum.Parse(typeof(EDependencyType), type, true);
            Path = path;
        }
        #endregion
    } // end class HooksDependency
}
