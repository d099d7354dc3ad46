/// <summary>
/// A level's state; PathWalker halts and the pause panel shows only when PAUSED.
/// </summary>
public enum GameState
{
    STARTED,
    PAUSED,
    ENDED,
    AdPause,
    LevelPreview
}
