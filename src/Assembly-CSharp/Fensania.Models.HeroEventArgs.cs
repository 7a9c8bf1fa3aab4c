/*
 * Carries a hero's new facing direction as a BlockStackVector, fixed at construction.
 */
using System;

namespace Fensania.Models
{
    public class HeroFacingDirectionChangeEventArgs : EventArgs
    {
        private BlockStackVector bsv;

        public HeroFacingDirectionChangeEventArgs(
            BlockStackVector bsv)
        {
            this.bsv = bsv;
        }

        public BlockStackVector BSV { get { return bsv; } }
    }
}
