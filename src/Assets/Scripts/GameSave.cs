/*
 * Serializable player progress; a new save starts with no level records, no stars, level 1
 * unlocked and 3 hints.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts
{
	[Serializable]
	public class GameSave
	{
		public Dictionary<int, LevelSave> Levels;
		public int StarsCount;
		public int UnlockedMaxLevel;
		public int HintsCount;
	

		public GameSave()
		{
			Levels= new Dictionary<int, LevelSave>();
			UnlockedMaxLevel = 1;
			StarsCount = 0;
			HintsCount = 3;
		}
	}
}
