/*
 * Declares the contract for a hook node in a tree. A node has a name and Path, an EDfxState with
 * an Enabled flag, lists of load and unload types, prologue and epilogue call resources,
 * parameters and children. Cursor-style Move methods report success with a bool. IDfxState
 * declares four transitions that each take an EDfxState; DfxStates implements them by writing the
 * hook's eDfxState.
 */
using System.Collections.Generic;
using Intel.DAL.Services.TargetTopology;

namespace Intel.DAL.Services.DfxHooks
{
    public interface IDfxHook
    {
        // Properties
        string Name { get; }
        string Path { get; }
        /// <summary>
        /// Settable, so transition code such as DfxStates can assign the new state directly.
        /// </summary>
        EDfxState eDfxState { get; set; }
        bool Enabled { get; set; }   
        EClass Class { get; } 
        LNode LNodeReference { get; set; }
        string Id { get; set; }

        List<ELoadType> eLoadTypes { get; }
        List<ELoadType> eUnloadTypes { get; }
        List<DfxCall> LoadPrologueResources { get; }
        List<DfxCall> LoadEpilogueResources { get; }
        List<DfxCall> UnloadPrologueResources { get; }
        List<DfxCall> UnloadEpilogueResources { get; }
        SerializableDictionary<string, DfxParameter> Parameters { get; set; }

        // Methods
        List<HooksDependency> GetDependencies(EDependencyType dependencyType);
        /// <summary>
        /// Returns the children as a list; HookSNLParser walks the tree through this method and
        /// MoveToParent.
        /// </summary>
        List<IDfxHook> GetChildrenNavs();
        bool MoveToFirstChild();
        bool MoveToChild(int childNumber);
        bool MoveToChild(string childName);
        bool MoveToNode(string path);
        bool MoveToParent();
        bool MovetToNextsibling();
        bool MoveToPrevioussibling();
        List<IDfxHook> Select(string queryExpression);
        bool MoveToRoot();
        bool IsRoot { get; }
        bool IsEnableNode { get; }

        void _request();
        void _load();
        void _release();
        void _unload();
        
        SerializableDictionary<string, IDfxHook> Children { get; set; }
    }

    public interface IDfxState
    {
        // Methods
        void request(EDfxState _dfxState);
        void release(EDfxState _dfxState);
        void load(EDfxState _dfxState);
        void unload(EDfxState _dfxState);
    } // End Interface IDfxState
}
