/*
 * Holds one high-score entry: ticks for the game date, the player name and the hero step count. It
 * has public fields and a parameterless constructor so it can be serialized.
 */
using System;

namespace Fensania.Models
{
    [Serializable]
    public class HighScore
    {
        public long GameDateTicks;
        public string PlayerName;
        public int HeroSteps;

        public HighScore() { }

        public HighScore(long gameDateTicks, string playerName, int heroSteps)
        {
            GameDateTicks = gameDateTicks;
            PlayerName = playerName;
            HeroSteps = heroSteps;
        }
    }
}
