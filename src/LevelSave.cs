/// <summary>
/// Serializable per-level record of Id, best time and stars claimed.
/// </summary>
[System.Serializable]
public class LevelSave {
    public int Id;
    public int BestTime;
    public int StarsClaimed;
}
