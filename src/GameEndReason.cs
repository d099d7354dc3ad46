/// <summary>
/// Why a level ended; LevelMenuManager picks its end text from it.
/// </summary>
public enum GameEndReason
{
    SUCCESS,
    STAR_DESTROYED
}
