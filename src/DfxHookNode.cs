/*
 * Holds one hook's configuration and its place in a tree. Each node keeps its children in an
 * ordered list and also carries Parent, Nextsibling and Previoussibling links, which AddChild and
 * RemoveChild keep in step with that list. A child inherits AutoPath from its parent when it is
 * added; setting a path over a non-empty one prefixes it and passes the same value down to every
 * child. Parameters are stored as a list, checked by AddParameter, and exposed as a
 * case-insensitive dictionary built on demand.
 */
using System;
using System.Collections.Generic;
using Intel.DAL.Services.TargetTopology;

namespace Intel.DAL.Services.DfxHooks
{
    [Serializable]
    public class DfxHookNode : MarshalByRefObject
    {
        private List<ELoadType> _eLoadTypes = new List<ELoadType>();
        private List<ELoadType> _eUnloadTypes = new List<ELoadType>();
        private List<DfxParameter> _oParameters = new List<DfxParameter>();
        /// <summary>
        /// Binary serialization skips this topology reference, so a deserialized node has it set to
        /// null.
        /// </summary>
        [NonSerialized]
        private Intel.DAL.Services.TargetTopology.LNode _LNodeReference;
        List<HooksDependency> _oDependencies = new List<HooksDependency>();
        /// <summary>
        /// The child list is ordered, and a child's position in it decides its sibling links and
        /// its index for MoveToChild(int).
        /// </summary>
        List<DfxHookNode> _oChildren = new List<DfxHookNode>();
        List<DfxCall> _oLoadPrologue = new List<DfxCall>();
        List<DfxCall> _oLoadEpilogue = new List<DfxCall>();
        List<DfxCall> _oUnloadPrologue = new List<DfxCall>();
        List<DfxCall> _oUnloadEpilogue = new List<DfxCall>();
        List<AsyncEvent> _oAsyncEvents = new List<AsyncEvent>();

        /// <summary>
        /// The path starts empty, and that empty string is what makes the AutoPath setter store a
        /// value as given instead of prefixing it.
        /// </summary>
        private string _autoPath = "";

        public string Name { get; set; }
        public string Type { get; set; }
        public Intel.DAL.Services.TargetTopology.LNode LNodeReference { get { return _LNodeReference; } set { _LNodeReference = value; } }
        public string Id { get; set; }
        public string AutoPath
        { 
            get { return _autoPath; }
            set
            {
                // The first assignment stores the value as given and leaves the children
                // untouched.
                if (_autoPath == "")
                {
                    _autoPath = value;
                }
                else
                {
                    // Later assignments prefix the path and recurse into the children. Example:
                    // setting "root" on a child holding "x", whose own child holds "x.y", gives
                    // "root.x" and "root.x.y".
                    _autoPath = value + '.' + _autoPath;
                    if (_oChildren.Count > 0)
                        foreach (DfxHookNode child in _oChildren)
                        {
                            child.AutoPath = value;
                        }
                }
            }
        }
        public EClass Class {get; set;}
        public bool Enabled { get; set; }
        public string Abstract { get; set; }
        /// <summary>
        /// AddParameter sets this when an enable parameter is added and uses it to reject a second
        /// one.
        /// </summary>
        public bool IsEnableNode { get; set; }

        public List<ELoadType> eLoadTypes
        {
            get
            {
                return _eLoadTypes;
            }
            set
            {
                _eLoadTypes = value;
            }
        }

        public List<ELoadType> eUnloadTypes
        {
            get
            {
                return _eUnloadTypes;
            }
            set
            {
                _eUnloadTypes = value;
            }
        }

        public EDfxState eDfxState { get; set; }
        
        /// <summary>
        /// This returns the live list, so changing it directly skips the Parent and sibling upkeep
        /// that AddChild and RemoveChild perform.
        /// </summary>
        public List<DfxHookNode> ChildrenNavs
        {
            get
            {
                return _oChildren;
            }
            set
            {
                _oChildren = value;
            }
        }

        public DfxHookNode Parent { get; set; }
        public DfxHookNode Nextsibling { get; set; }
        public DfxHookNode Previoussibling { get; set; }

        public int ChildCount
        {
            get
            {
                return _oChildren.Count;
            }
        }

        internal List<DfxCall> LoadPrologues
        {
            get
            {
                return _oLoadPrologue;
            }
            set
            {
                _oLoadPrologue = value;
            }
        }
        internal List<DfxCall> LoadEpilogues
        {
            get
            {
                return _oLoadEpilogue;
            }
            set
            {
                _oLoadEpilogue = value;
            }
        }
        internal List<DfxCall> UnloadPrologues
        {
            get
            {
                return _oUnloadPrologue;
            }
            set
            {
                _oUnloadPrologue = value;
            }
        }
        internal List<DfxCall> UnloadEpilogues
        {
            get
            {
                return _oUnloadEpilogue;
            }
            set
            {
                _oUnloadEpilogue = value;
            }
        }

        internal List<AsyncEvent> AsyncEvents
        {
            get
            {
                return _oAsyncEvents;
            }
            set
            {
                _oAsyncEvents = value;
            }
        }

        internal List<HooksDependency> Dependencies
        {
            get
            {
                return _oDependencies;
            }
            set
            {
                _oDependencies = value;
            }
        }

        internal void AddParentAutoPath(string parentAutopath)
        {
          
        }

        public SerializableDictionary<string, DfxParameter> Parameters
        {
            get
            {
                // The dictionary is built anew on each get with case-insensitive keys, so changes
                // to the returned dictionary are not stored.
                SerializableDictionary<string, DfxParameter> parameters = new SerializableDictionary<string, DfxParameter>(System.StringComparer.OrdinalIgnoreCase);
                foreach (DfxParameter eachComponent in _oParameters)
                {
                    parameters.Add(eachComponent.Name, eachComponent);
                }
                return parameters;
            }
            set
            {
                SerializableDictionary<string, DfxParameter> parameters = new SerializableDictionary<string, DfxParameter>(System.StringComparer.OrdinalIgnoreCase);
                foreach (DfxParameter dfxparam in value.Values)
                {
                    // Each value is appended to the stored list without clearing it and without
                    // AddParameter's duplicate and enable checks.
                    _oParameters.Add(dfxparam);
                    parameters.Add(dfxparam.Name, dfxparam);
                }                
            }
        }

        public void AddChild(DfxHookNode child)
        {
            // Parent is set first. The current last child is read before the list grows, so the
            // new child is linked after it and not to itself.
            child.Parent = this;
            DfxHookNode lastChild = _LastChild();
            if (lastChild != null)
            {
                // Only the new child's Previoussibling is set here; its Nextsibling keeps whatever
                // value it already had.
                child.Previoussibling = lastChild;
                lastChild.Nextsibling = child;
            }
            try
            {
                _oChildren.Add(child);
            }
            catch (Exception)
            {
                throw new Exception("The child with name " + child.Name + " already exist.");
            }           
            // The path is set after linking. A child with an empty path takes the parent's path
            // unchanged, while a child that already has a path gets it prefixed, and its subtree
            // follows.
            child.AutoPath = this.AutoPath;
        }

        public void AddDependency(string type, string path)
        {
            _oDependencies.Add(new HooksDependency(type, path));
        }

        public void AddLoadTypes(ELoadType type)
        {
            _eLoadTypes.Add(type);
        }

        public void AddUnloadTypes(ELoadType type)
        {
            _eUnloadTypes.Add(type);
        }

        /// <summary>
        /// A node allows at most one enable parameter; adding one marks the node as an enable node.
        /// Names are compared ignoring case, as the Parameters dictionary does.
        /// </summary>
        public void AddParameter(DfxParameter dfxParameter)
        {
            if (this._ParameterExist(dfxParameter.Name))
                throw new Exception("The parameter name existed already...");
            else
            {
                if (dfxParameter.IsEnableParameter)
                {
                    if (this.IsEnableNode)
                        throw new Exception("We can't have two Enable parameters in a node");
                    this.IsEnableNode = true;
                }
                this._oParameters.Add(dfxParameter);
            }
        }

        public void AddLoadPrologue(DfxCall lc)
        {
            _oLoadPrologue.Add(lc);
        }

        public void AddLoadEpilogue(DfxCall lc)
        {
            _oLoadEpilogue.Add(lc);
        }

        public void AddUnloadPrologue(DfxCall lc)
        {
            _oUnloadPrologue.Add(lc);
        }

        public void AddUnloadEpilogue(DfxCall lc)
        {
            _oUnloadEpilogue.Add(lc);
        }

        public void AddAsyncCall(string name, string response)
        {
            _oAsyncEvents.Add(new AsyncEvent(name, response));
        }
        
        public void RemoveChild(DfxHookNode child)
        {
            // The index counts list positions during the scan; if no child matches, nothing
            // changes.
            int i = 0;
            foreach (DfxHookNode oChild in this.ChildrenNavs)
            {
                if (oChild == child)
                {
                    if (i < this.ChildrenNavs.Count - 1)
                    {
                        if (i > 0)
                        {
                            // For a middle child, the neighbours at i-1 and i+1 are joined to each
                            // other.
                            this.ChildrenNavs[i + 1].Previoussibling = this.ChildrenNavs[i - 1];
                            this.ChildrenNavs[i - 1].Nextsibling = this.ChildrenNavs[i + 1];
                        }
                        else
                        {
                            // For a first child with a successor, the successor becomes the first
                            // child and loses its back link.
                            this.ChildrenNavs[i + 1].Previoussibling = null;
                        }
                    }
                    else
                    {
                        if (i > 0)
                        {
                            // For a last child with a predecessor, the predecessor loses its
                            // forward link; an only child needs no relinking.
                            this.ChildrenNavs[i - 1].Nextsibling = null;
                        }
                    }
                    // The removed node's own Parent and sibling fields are left as they were.
                    this.ChildrenNavs.RemoveAt(i);
                    // The loop must stop here, because continuing a foreach over a List after
                    // RemoveAt throws InvalidOperationException.
                    break;
                }
                i++;
            }
        }

        private DfxHookNode _LastChild()
        {
            // Returns null when there are no children, and AddChild treats that as the first-child
            // case.
            if (this.ChildCount > 0)
            {
                return _oChildren[this.ChildCount - 1];
            }
            return null;
        }

        private bool _ParameterExist(string parameterName)
        {
            foreach (DfxParameter dfxParam in _oParameters)
            {
                // This is a case-insensitive linear scan, using the same rule as the comparer of
                // the Parameters dictionary.
                if (string.Equals(parameterName, dfxParam.Name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

    }
}
