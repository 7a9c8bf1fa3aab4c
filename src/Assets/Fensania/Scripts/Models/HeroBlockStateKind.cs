/// <summary>
/// Lists fourteen hero block states: movement, falling, crushing, destruction and seven idle
/// variants.
/// </summary>
public enum HeroBlockStateKind
{
    Walked = 0,
    Climbed = 1,
    Jumped = 2,
    FellWarned = 3,
    Fell = 4,
    Crushed = 5,
    ReadyForDestroy = 6,
    Idle1 = 7,
    Idle2 = 8,
    Idle3 = 9,
    Idle4 = 10,
    Idle5 = 11,
    Idle6 = 12,
    Idle7 = 13
}
