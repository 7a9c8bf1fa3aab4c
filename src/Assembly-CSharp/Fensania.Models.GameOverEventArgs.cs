/*
 * Carries the GameOverReason for a game-over event, fixed at construction.
 */
using System;

namespace Fensania.Models
{
    public class GameOverEventArgs : EventArgs
    {
        private GameOverReason reason;

        public GameOverEventArgs(GameOverReason reason)
        {
            this.reason = reason;
        }

        public GameOverReason Reason
        {
            get { return this.reason; }
        }
    }
}
