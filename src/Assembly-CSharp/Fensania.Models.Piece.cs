/*
 * Adds to BlockSet a piece kind, the current plane and a facing-direction count. It also provides
 * helpers to step the facing direction and to map a kind name to a PieceKind.
 */
using System;

namespace Fensania.Models
{
    public class Piece : BlockSet
    {
        public Piece()
        {
        }

        public PieceKind Kind { get; set; }

        public FensaniaPlane Plane { get; set; }

        public int FacingDirectionRotations { get; set; }

        /// <summary>
        /// Cycles through 0 to 3, and direction 0 counts as forward. For example, 3 forward gives
        /// 0, and 0 backward gives 3. The current value is not changed.
        /// </summary>
        public int GetNextFacingDirectionRotations(int direction)
        {
            if (direction >= 0)
            {
                if (this.FacingDirectionRotations == 3)
                    return 0;
                return this.FacingDirectionRotations + 1;
            }
            if (this.FacingDirectionRotations == 0)
                return 3;
            return this.FacingDirectionRotations - 1;
        }

        /// <summary>
        /// Needs an exact, case-sensitive match with an enum member name. An unknown string or null
        /// returns PieceKind.Empty.
        /// </summary>
        public static PieceKind StringToPieceKind(string pieceKindString)
        {
            var returnValue = PieceKind.Empty;
            var values = Enum.GetValues(typeof(PieceKind));
            foreach (PieceKind value in values)
            {
                if (value.ToString().Equals(pieceKindString))
                {
                    return value;
                }
            }
            return returnValue;
        }
    }
}
