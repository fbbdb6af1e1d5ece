/*
 * Wraps a tree of DfxHookNode objects in a movable cursor. Current names the node that every
 * property reads and writes. The Move methods shift it to a parent, sibling, child, root or dotted
 * path, and leave it in place when the step cannot be made. Child views are fresh composites built
 * around child nodes, so edits made through them land in the same tree while their movement stays
 * separate from this cursor. Request, load, release and unload are handed to a DfxStates object
 * bound to this composite, together with the current node's eDfxState.
 */
using System;
using System.Collections.Generic;

namespace Intel.DAL.Services.DfxHooks
{
    [Serializable]
    public class DfxHookComposite : DalMarshalByRef, IDfxHook
    {
        /// <summary>
        /// This is the cursor position, reassigned by every Move method. Clone, Children and
        /// GetChildrenNavs hand out composites that point at the same node objects, not at copies
        /// of them.
        /// </summary>
        public DfxHookNode Current { get; set; }
        /// <summary>
        /// Every constructor builds this state handler with the composite being constructed, so it
        /// works on that composite's cursor.
        /// </summary>
        private IDfxState _oState;
        
        /// <summary>
        /// The cursor starts at the given node, which may sit anywhere in a tree; nothing moves it
        /// to the root.
        /// </summary>
        public DfxHookComposite(DfxHookNode dfxHookNode)
        {
            _oState = new DfxStates(this);
            Current = dfxHookNode;
        }

        /// <summary>
        /// The cursor starts on a new DfxHookNode with no parent or children, so it begins at a
        /// root.
        /// </summary>
        public DfxHookComposite()
        {
            _oState = new DfxStates(this);
            Current = new DfxHookNode();
        }

        /// <summary>
        /// Shares the node with the source, so the two cursors edit the same tree but move
        /// independently; each has its own state object bound to itself.
        /// </summary>
        internal DfxHookComposite(DfxHookComposite copy)
        {
            _oState = new DfxStates(this);
            Current = copy.Current;
        }

        public void AddDfxHookChild(IDfxHook dfxHookChild)
        {
            // Only composites are accepted because it is the wrapped node that gets attached.
            // Afterwards the child composite and this tree share that node, and AddChild rewrites
            // the node's Parent and sibling links.
            if (dfxHookChild is DfxHookComposite)
            {
                var node = (dfxHookChild as DfxHookComposite).Current;
                this.Current.AddChild(node);
            }
            else
                throw new Exception("I can't add a node which is not DfxHookComposite...");
        }

        public void RemoveDfxHookChild(IDfxHook dfxHookChild)
        {
            // Removal is by node reference, so the argument must wrap the very node held in the
            // tree; RemoveChild ignores a node it does not find.
            if (dfxHookChild is DfxHookComposite)
            {
                var node = (dfxHookChild as DfxHookComposite).Current;
                this.Current.RemoveChild(node);
            }
            else
                throw new Exception("I can't delete a node which is not DfxHookComposite...");
        }

        public IDfxHook Clone()
        {
            // The clone shares the current node and so edits the same tree, but it gets its own
            // state handler and moves independently.
            return new DfxHookComposite(this);
        }

        public string Name
        {
            get
            {
                return Current.Name;
            }
            set
            {
                Current.Name = value;
            }
        }

        /// <summary>
        /// This maps to the node's AutoPath, whose setter prefixes an existing path instead of
        /// replacing it.
        /// </summary>
        public string Path
        {
            get
            {
                return Current.AutoPath;
            }
            set
            {
                Current.AutoPath = value;
            }
        }

        public Intel.DAL.Services.TargetTopology.LNode LNodeReference
        {
            get
            {
                return Current.LNodeReference;
            }
            set
            {
                Current.LNodeReference = value;
            }
        }

        public string Id
        {
            get
            {
                return Current.Id;
            }
            set
            {
                Current.Id = value;
            }
        }

        public EDfxState eDfxState
        {
            get
            {
                return Current.eDfxState;
            }
            set
            {
                Current.eDfxState = value;
            }

        }

        public bool Enabled
        {
            get
            {
                return Current.Enabled;
            }
            set
            {
                Current.Enabled = value;
            }
        }

        public EClass Class
        {
            get
            {
                return Current.Class;
            }
            set
            {
                Current.Class = value;
            }
        }

        /// <summary>
        /// The list getters below return the node's own list objects, so adding to a returned list
        /// changes the node directly.
        /// </summary>
        public List<ELoadType> eLoadTypes
        {
            get { return Current.eLoadTypes; }
            set { Current.eLoadTypes = value; } 
        }

        public List<DfxCall> LoadPrologueResources
        {
            get { return Current.LoadPrologues; }
            set { Current.LoadPrologues = value; } 
        }
        public List<DfxCall> LoadEpilogueResources
        {
            get { return Current.LoadEpilogues; }
            set { Current.LoadEpilogues = value; } 
        }

        public List<ELoadType> eUnloadTypes
        {
            get { return Current.eUnloadTypes; }
            set { Current.eUnloadTypes = value; } 
        }

        public List<DfxCall> UnloadPrologueResources
        {
            get { return Current.UnloadPrologues; }
            set { Current.UnloadPrologues = value; } 
        }
        public List<DfxCall> UnloadEpilogueResources
        {
            get { return Current.UnloadEpilogues; }
            set { Current.UnloadEpilogues = value; } 
        }

        /// <summary>
        /// The node builds a new dictionary on each get, so adding to the returned one does not
        /// reach the node; the setter appends to the node's parameter list.
        /// </summary>
        public SerializableDictionary<string, DfxParameter> Parameters
        {
            get { return Current.Parameters; }
            set { Current.Parameters = value; }
        }

        public bool MoveToParent()
        {
            if (Current.Parent != null)
            {
                Current = Current.Parent;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sibling moves follow the Nextsibling and Previoussibling links that AddChild and
        /// RemoveChild maintain, not the parent's child list.
        /// </summary>
        public bool MovetToNextsibling()
        {
            if (Current.Nextsibling != null)
            {
                Current = Current.Nextsibling;
                return true;
            }
            return false;
        }

        public bool MoveToPrevioussibling()
        {
            if (Current.Previoussibling != null)
            {
                Current = Current.Previoussibling;
                return true;
            }
            return false;
        }

        public List<IDfxHook> Select(string queryExpression)
        {
            HookSNLParser parser = new HookSNLParser(this);
            return parser.FindNode(queryExpression);
        }

        public bool MoveToRoot()
        {
            // The loop body is empty: it keeps calling MoveToParent until that reports false,
            // which leaves Current on the topmost node, so the result is always true.
            do
            {
            } while (MoveToParent());
            return true;        
        }

        public bool IsRoot
        {
            get
            {
                // Root means only that the node has no Parent link, not that it holds a particular
                // place in a tree.
                if (Current.Parent == null)
                    return true;
                else
                    return false;
            }
        }

        public bool IsEnableNode
        {
            get
            {
                return Current.IsEnableNode;
            }
        }

        /// <summary>
        /// Each of the four state calls passes the current node's eDfxState to the handler, and
        /// DfxStates decides what follows.
        /// </summary>
        public void _request()
        {
            _oState.request(Current.eDfxState);
        }

        public void _load()
        {
            _oState.load(Current.eDfxState);
        }

        public void _release()
        {
            _oState.release(Current.eDfxState);
        }

        public void _unload()
        {
            _oState.unload(Current.eDfxState);
        }

        public SerializableDictionary<string, IDfxHook> Children
        {
            get 
            {
                // The dictionary is rebuilt on every get, keyed case-insensitively by child name,
                // and each value is a new composite positioned on that child.
                var dictComps = new SerializableDictionary<string, IDfxHook>(System.StringComparer.OrdinalIgnoreCase);
                foreach (DfxHookNode child in Current.ChildrenNavs)
                {
                    dictComps.Add(child.Name, new DfxHookComposite(child));
                }

                return dictComps;
            }

            set
            {
                // Every value is added through AddDfxHookChild and existing children are not
                // removed first, so a value that is not a composite throws partway through the
                // loop.
                foreach (IDfxHook node in value.Values)
                {
                    this.AddDfxHookChild(node);
                }
            }
        }

        public List<HooksDependency> GetDependencies(EDependencyType dependencyType)
        {
            // Filters the current node's dependencies by type into a new list, which is empty when
            // none match.
            List<HooksDependency> dependenciesBase = new List<HooksDependency>();

                foreach (HooksDependency dependency in Current.Dependencies)
                {
                    if (dependency.DependencyType == dependencyType)
                       dependenciesBase.Add(dependency);
                }
                return dependenciesBase;
        }



        public List<IDfxHook> GetChildrenNavs()
        {
            // Each entry is a new composite on one child, in list order, so moving an entry never
            // moves this cursor.
            List<IDfxHook> childrenNavs = new List<IDfxHook>();
            
            foreach (DfxHookNode nodeChild in Current.ChildrenNavs)
            {
                childrenNavs.Add(new DfxHookComposite(nodeChild));
            }
            return childrenNavs;
        }

        public bool MoveToFirstChild()
        {
            if (Current.ChildrenNavs.Count > 0)
            {
                Current = Current.ChildrenNavs[0];
                return true;
            }
            else
                return false;
        }

        public bool MoveToChild(int childNumber)
        {
            // Only the upper bound is checked; on success Current becomes the child at that list
            // position.
            if (Current.ChildrenNavs.Count > childNumber)
            {
                Current = Current.ChildrenNavs[childNumber];
                return true;
            }
            else
                return false;
        }

        public bool MoveToChild(string childName)
        {
            // Name matching here is exact and case-sensitive, unlike the keys of Children, and the
            // first match in list order wins.
            foreach (DfxHookNode child in Current.ChildrenNavs)
            {
                if (child.Name == childName)
                {
                    Current = child;
                    return true;
                }
            }
            return false;
        }

        public IDfxHook ShallowCopy()
        {
            // MemberwiseClone copies the fields, so the copy shares the current node and the same
            // state handler object, which stays bound to the source composite and not to the copy.
            return (IDfxHook)this.MemberwiseClone();
        }

        public IEnumerator<IDfxHook> GetEnumerator()
        {
            // Enumerates a snapshot of child composites taken at the time of the call.
            return GetChildrenNavs().GetEnumerator();
        }

        public bool MoveToNode(string path)
        {
            // The starting node is saved so that a failed lookup can return the cursor to where it
            // was.
            DfxHookNode node = Current;
            this.MoveToRoot();
            // Segment 0 stands for the root and is skipped without being compared; for "root.a.b"
            // the cursor goes to the root, then to child "a", then to its child "b".
            string[] directories = path.Split('.');
            for (int i = 1;  i < directories.Length; i++)
            {
                if(!this.MoveToChild(directories[i]))
                {
                    // A missing segment restores the saved node, which undoes any partial
                    // progress. A path with no dot leaves the cursor on the root and returns true.
                    Current = node;
                    return false;
                }
            }
            return true;
        }

        public void Display(IDfxHook dfxHook, int indent)
        {
            // Walks the subtree depth first, raising indent by one at each level.
            foreach(IDfxHook child in dfxHook.GetChildrenNavs())
            {
                Display(child, indent + 1);
            }
        }
    }
}
