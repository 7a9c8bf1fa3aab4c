/*
 * Carries one ShadowQuad, fixed at construction, as event data.
 */
using System;

namespace Fensania.Models
{
    public class ShadowQuadEventArgs : EventArgs
    {
        private ShadowQuad shadowQuad;

        public ShadowQuadEventArgs(ShadowQuad shadowQuad)
        {
            this.shadowQuad = shadowQuad;
        }

        public ShadowQuad ShadowQuad
        {
            get { return this.shadowQuad; }
        }
    }
}
