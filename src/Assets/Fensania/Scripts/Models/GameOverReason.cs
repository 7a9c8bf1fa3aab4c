/*
 * Lists the four reasons a game can end, numbered zero to three.
 */
namespace Fensania.Models
{
    public enum GameOverReason
    {
        BlockStackFull = 0,
        HeroCrushed = 1,
        HeroFell = 2,
        PlayerQuit = 3
    }
}
