/*
 * Gives Empty plus twenty-four piece shapes fixed integer codes; because each value is written
 * out, reordering members leaves the codes unchanged, while renumbering one changes which integer
 * maps to that kind.
 */
namespace Fensania.Models
{
    /// <summary>
    /// This specifies which integer value maps to each piece kind.
    /// </summary>
    public enum PieceKind
    {
        /// <summary>
        /// Zero is Empty, so a default-initialized PieceKind means no piece.
        /// </summary>
        Empty = 0,
        OneBlock = 1,
        TwoBlockBar = 2,
        ThreeBlockBar = 3,
        FourBlockPanel = 4,
        SixBlockPanel = 5,
        EightBlocks = 6,
        Corner = 7,
        LShape = 8,
        TShape = 9,
        QBert = 10,
        MickeyMouse = 11,
        FourBlockTwist = 12,
        SquareDoughnut = 13,
        OpposingCorners = 14,
        TacklingDummy = 15,
        Flower = 16,
        Snake = 17,
        SmallAirplane = 18,
        UShape = 19,
        FidgetSpinner = 20,
        TotemPole = 21,
        Gorilla = 22,
        Voltron = 23,
        Duck = 24
    }
}
