///////////////////////////////////////////////////////////////
//  TargetTopology.cs                                        //
//  Stand-in for the debug layer's target-topology service,  //
//  which can't be had here: a node of the target, and the   //
//  logical node that a hook is bound to. src/ reads a       //
//  node's name only.                                        //
///////////////////////////////////////////////////////////////

namespace Intel.DAL.Services.TargetTopology
{
    public class Node
    {
        public string Name { get; set; }
    }

    public class LNode : Node
    {
    }
}
