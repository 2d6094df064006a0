/*
 * Kinds of leaderboard entry: a player row or an empty space.
 */
namespace MegaDraw {
    public enum LeaderBoardItem_Type  {
        Player,
        EmptySpace,
    }
}
