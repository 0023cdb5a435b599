/// <summary>
/// Maps a score to level 1–30: under 8000 gives 1, under 8500 gives 2, under 9000 gives 3, then
/// 500-point steps (10400 gives 7), and anything above 22000 gives 30.
/// </summary>
public class GameDataLevel
{
	public static int LevelResult(float fScore)
	{
		int nLevel = -1;
		for (int i = 0; i < 30; ++i)
		{
			if (i == 0 && fScore < 8000) { nLevel = i; break; }
			if (i == 1 && fScore < 8500) { nLevel = i; break; }
			if (i == 2 && fScore < 9000) { nLevel = i; break; }

			if (i == 3 && fScore <= 9490) { nLevel = i; break; }
			if (i == 4 && fScore <= 9500) { nLevel = i; break; }

			if (fScore <= ((i - 5) * 500 + 10000)) { nLevel = i; break; }
		}

		if (nLevel == -1)
		{
			nLevel = 30;
		}
		else
		{
			++nLevel;
		}

		return nLevel;
	}
}
