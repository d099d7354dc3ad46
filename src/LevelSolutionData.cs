/// <summary>
/// The stored solutions of one level part, as a level file keeps them.
/// </summary>
[System.Serializable]
public class LevelSolutionData
{
    public int PartId;
    public string[] Solutions;
}
