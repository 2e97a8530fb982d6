/*
 * Keeps the player's experience and turns it into levels. Level 1 starts at zero experience and
 * each next level needs expFirstLevel more than the one before it: level 2 at expFirstLevel, level
 * 3 at three times it, level 4 at six times it. onChange gives the progress inside the current
 * level, from 0 to 1.
 */
using UnityEngine;

public class MExperience : DockStation.Module
{
	public event System.Action<float> onChange = (float progress) => { };
	public event System.Action<int> onGetExp = (int value) => { };
	public event System.Action<int> onLevelUp = (int level) => { };

	[Header("Опыт для перехода на второй уровень")]
	public int expFirstLevel = 100;

	int fullExp;

	public int GetLevel()
	{
		int level = 1;
		while (fullExp >= LevelStart(level + 1))
			level++;
		return level;
	}

	public int GetFullExp()
	{
		return fullExp;
	}

	/// <summary>
	/// Установить опыт без событий (например, при загрузке)
	/// </summary>
	public void SetFullExperience(int value)
	{
		fullExp = value;
	}

	public void AddExperience(int value)
	{
		int oldLevel = GetLevel();
		fullExp += value;
		onGetExp(value);

		int level = GetLevel();
		for (int l = oldLevel + 1; l <= level; l++)
			onLevelUp(l);

		long start = LevelStart(level);
		onChange((float)(fullExp - start) / (LevelStart(level + 1) - start));
	}

	/// <summary>
	/// Опыт, с которого начинается уровень
	/// </summary>
	long LevelStart(int level)
	{
		return (long)expFirstLevel * level * (level - 1) / 2;
	}
}
