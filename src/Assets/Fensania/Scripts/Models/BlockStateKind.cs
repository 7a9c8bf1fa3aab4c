/// <summary>
/// Lists the four block state kinds, with explicit values zero to three.
/// </summary>
public enum BlockStateKind
{
    Highlighted = 0,
    DetachWarned = 1,
    Detached = 2,
    ReadyForDestroy = 3
}
