/*
 * Lists the three grid axes: row, column and level, numbered zero to two.
 */
namespace Fensania.Models
{
    public enum FensaniaAxis
    {
        Row = 0,
        Col = 1,
        Level = 2
    }
}
