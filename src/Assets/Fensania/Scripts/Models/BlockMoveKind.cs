/*
 * Lists the three kinds of block move, numbered zero to two.
 */
namespace Fensania.Models
{
    public enum BlockMoveKind
    {
        Relocate = 0,
        Animate = 1,
        RelocateContinueAnimation = 2,
    }
}
