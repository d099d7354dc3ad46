/*
 * Holds the result of one solver run. ToString puts a warning first when the step limit was hit,
 * then the counts and at most 10 solutions; GetData keeps only PartId and the solution strings for
 * saving.
 */
using System.Collections.Generic;
using System.Text;

public class LevelSolution {
    public List<string> Solutions;
    public int SolutionsCount;
    public int deadEndsCount;
    public int visitCounts;
    public int PartId;

    public bool MaxStepCountReached;

    public LevelSolution() {
        Solutions = new List<string>();
    }

    public override string ToString() {
        StringBuilder result = new StringBuilder();
        if(MaxStepCountReached) {
            result.Append("WARNING!!! Not all solutions found. increase MaxStepCount => ");
        }
        result.Append("Solutions: " + SolutionsCount + ", ");
        result.Append("DeadEnds: " + deadEndsCount + ", ");
        result.Append("Visits: " + visitCounts + ", ");
        result.Append("First 10 solutions: ");
        for (int i = 0; i < 10 && i < Solutions.Count; i++) {
            result.Append("\n" + Solutions[i]);
        }

        return result.ToString();
    }

    public LevelSolutionData GetData() {
        return new LevelSolutionData {PartId = PartId, Solutions = Solutions.ToArray()};
    }
}
