/// <summary>
/// The board's state (Board.Status).
/// </summary>
public enum BoardStatus
{
    bsStarting,
    bsPlaying,
    bsLevelCompleted,
    bsOutOfMoves,
    bsEditor
}
