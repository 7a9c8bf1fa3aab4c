/*
 * Carries a camera rotation angle, fixed at construction, as event data.
 */
using System;

namespace Fensania.Models
{
    public class CameraEventArgs : EventArgs
    {
        private float rotationAngle;

        public CameraEventArgs(float rotationAngle)
        {
            this.rotationAngle = rotationAngle;
        }

        public float RotationAngle
        {
            get { return this.rotationAngle; }
        }
    }
}
