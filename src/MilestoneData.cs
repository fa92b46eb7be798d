/*
 * Builds one milestone from a CSV row, parsing column 0 as the target and splitting column 1 on
 * commas into unlock ids.
 */
using UnityEngine;

public class MilestoneData
{
    public int milestoneTarget;

    public string[] unlockIDs;

    private enum CSVCols
    {
        MilestoneTarget = 0,
        CharacterUnlock = 1,
        UnlockType = 2,
    }

    public MilestoneData(string[] _data)
    {
        milestoneTarget = _data[(int)CSVCols.MilestoneTarget].ParseInt();

        unlockIDs = _data[(int)CSVCols.CharacterUnlock].Split(new char[] { ',' });


    }
}
