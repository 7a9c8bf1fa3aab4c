/*
 * Lists three piece sizes, small to large, numbered zero to two.
 */
namespace Fensania.Models
{
    public enum PieceSize
    {
        Small = 0,
        Medium = 1,
        Large = 2
    }
}
