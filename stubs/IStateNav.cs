///////////////////////////////////////////////////////////////
//  IStateNav.cs                                             //
//  Stand-in for the debug layer's state navigation, which   //
//  can't be had here: src/ holds references to it and calls //
//  no member.                                               //
///////////////////////////////////////////////////////////////

namespace Intel.DAL.Common.IState
{
    public interface IStateNav
    {
    }
}
