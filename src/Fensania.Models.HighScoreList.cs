/*
 * Keeps the high-score entries, where a higher HeroSteps value ranks better. Sort orders them
 * ascending, so the weakest entry is at index 0. AddHighScore relies on that order when it trims
 * the list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Fensania.Models
{
    [System.Serializable]
    public class HighScoreList
    {
        public List<HighScore> HighScores;

        public HighScoreList()
        {
            HighScores = new List<HighScore>();
        }

        /// <summary>
        /// List.Sort is not stable, so entries with equal HeroSteps may change their relative
        /// order.
        /// </summary>
        public void Sort()
        {
            HighScores.Sort(
                (HighScore s1, HighScore s2) =>
                    s1.HeroSteps.CompareTo(s2.HeroSteps)
            );
        }

        /// <summary>
        /// Zero or negative steps never qualify. While the list has free room, any positive score
        /// qualifies; after that it must beat the current minimum.
        /// </summary>
        public bool IsHighScore(int heroSteps, int maxHighScores)
        {
            if (heroSteps <= 0)
                return false;

            if (HighScores.Count < maxHighScores)
                return true;

            return heroSteps > HighScores.Min(s => s.HeroSteps);
        }

        // Return the index of the new score (after sorting)
        public int AddHighScore(long gameDateTicks, string playerName, int heroSteps, int maxHighScores)
        {
            // Sorting first puts the weakest entries at the front, so the trim below drops the
            // lowest scores. For example, with max 3 and [5,8,9], adding 7 removes 5 and ends as
            // [7,8,9] at index 0.
            Sort();

            // Trims down to maxHighScores - 1 before adding. A max of 0 or less empties the list,
            // which then ends up holding only the new entry.
            while (HighScores.Count >= maxHighScores)
                HighScores.RemoveAt(0);

            var newHighScore = new HighScore(gameDateTicks, playerName, heroSteps);

            HighScores.Add(newHighScore);

            Sort();

            // IndexOf compares references here, so it finds this exact new entry even when another
            // entry has the same values.
            return HighScores.IndexOf(newHighScore);
        }
    }
}
