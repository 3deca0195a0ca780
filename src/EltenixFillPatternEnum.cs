/*
 * Declares two internal enums, one with four members and one with three.
 */
namespace Eltenix.SimpleDraw
{
    internal enum EltenixFillPatternMode
    { 
        線だけ色で塗る,
        線だけパターンで塗る,
        図形を色で塗る,
        図形をパターンで塗る,
    }

    internal enum ColorPatternMode
    {
        なし,
        色,
        パターン,
    }
}
