/*
 * Holds the state of one play session: the level or map, the enemy spawn list, counters for time,
 * kills, drops and score, and an adaptive drop chance. One constructor takes a level number and
 * derives totals and boss status from that level's spawn list. The other sets up endless mode on a
 * map, where NewEndlessSpawn and RandomEndlessSpawn replace spawnList with numbered waves.
 * DropChance changes currentDropChance after each roll.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayData
{
	public int level { get; private set; }
	public LevelTypes levelType { get; private set; }
	public MapTypes mapType { get; private set; }
	public bool tutorial { get; private set; }
	public float startTime { get; set; }
	public float totalTime { get; private set; }
	public int enemiesAmount { get; private set; }
	public int enemiesKilled { get; set; }
	public int endlessScore { get; set; }
	public int totalDrop { get; private set; }
	/// <summary>
	/// Spawn entries for the current level; in endless mode it is replaced by each new wave's list.
	/// </summary>
	public List<GameData.SpawnData> spawnList;

	public bool pauseSpawn { get; set; }
	public int spawnCount { get; set; }

	/// <summary>
	/// Endless waves keyed by wave number; key 1 is the opening wave and is never picked at random.
	/// </summary>
	public Dictionary<int, List<GameData.SpawnData>> endlessSpawnLists;

	public Dictionary<CollectableTypes, int> collectAmount;

	public Dictionary<CollectableTypes, int> currentDropChance;

	public LevelResults levelResult;
	public bool bossLevel { get; set; }
	public EnemyTypes bossType { get; set; }

	private int lastEndlessSpawn { get; set; }

	public PlayData(int lv)
	{
		collectAmount = new Dictionary<CollectableTypes, int>()
		{
			{ CollectableTypes.diamond, 0 },
			{ CollectableTypes.gold, 0 },
		};

		currentDropChance = new Dictionary<CollectableTypes, int>
		{
			{ CollectableTypes.gold, Settings.defaultDropChance[CollectableTypes.gold] }
		};

		levelType = LevelTypes.normal;
		level = lv;
		// Level 0 is the tutorial, which uses its own fixed map.
		if (level == 0)
		{
			tutorial = true;
			mapType = Settings.tutorialMapType;
		}
		else
		{
			mapType = Helper.GetMapType(lv);
		}

		Debug.Log("Playdata map: " + mapType);

		// A level without spawn data falls back to level 1's list; if that is missing too,
		// spawnList stays null.
		if (!GameData.levelSpawn.TryGetValue(level, out spawnList))
		{
			if (GameData.levelSpawn.TryGetValue(1, out spawnList))
			{
				Helper.LogWarning("Missing spawn for level: " + level + ", using lv 1 instead.");
			}
		}

		if (spawnList != null)
		{
			// Totals cover every entry, and only the first boss type found is recorded.
			for (int i = 0; i < spawnList.Count; i++)
			{
				totalTime += spawnList[i].time;
				totalDrop += spawnList[i].dropAmount;
				enemiesAmount++;

				if (!bossLevel)
				{
					if (Settings.bossList.Contains(spawnList[i].enemyType))
					{
						bossLevel = true;
						bossType = spawnList[i].enemyType;
						Helper.Log("This is a Boss level with: " + spawnList[i].enemyType);
					}
				}
			}
		}
		else
		{
			Helper.LogWarning("Missing spawn for level: " + level);
		}
	}

	public PlayData(MapTypes map)
	{
		collectAmount = new Dictionary<CollectableTypes, int>()
		{
			{ CollectableTypes.diamond, 0 },
			{ CollectableTypes.gold, 0 },
		};

		currentDropChance = new Dictionary<CollectableTypes, int>
		{
			{ CollectableTypes.gold, Settings.defaultDropChance[CollectableTypes.gold] }
		};

		levelType = LevelTypes.endless;
		mapType = map;

		if (!GameData.endlessLevelSpawn.TryGetValue(map, out endlessSpawnLists))
		{
			if (GameData.endlessLevelSpawn.TryGetValue(MapTypes.forest, out endlessSpawnLists))
			{
				Helper.LogWarning("Missing Endless spawn for map: " + map + ", using " + MapTypes.forest + " instead.");
			}
		}

		if (endlessSpawnLists != null)
		{
			// Endless play opens with wave 1. totalDrop stays 0 in this mode, so GetCollectPercent
			// returns 0.
			NewEndlessSpawn(1);
		}
		else
		{
			Helper.LogWarning("Missing Endless spawn for map: " + map);
		}
	}

	public void RandomEndlessSpawn()
	{
		var spawnKeys = new List<int>();
		foreach (var key in endlessSpawnLists.Keys)
		{
			// Candidates exclude wave 1 and the wave just played, so no wave runs twice in a row
			// from a random pick.
			if (key == 1 || key == lastEndlessSpawn || spawnKeys.Contains(key))
			{
				continue;
			}

			spawnKeys.Add(key);
		}

		NewEndlessSpawn(spawnKeys[Random.Range(0, spawnKeys.Count)]);
	}

	public void NewEndlessSpawn(int spawnLevel)
	{
		lastEndlessSpawn = spawnLevel;

		if (endlessSpawnLists.TryGetValue(spawnLevel, out spawnList))
		{
			if (Settings.debug)
			{
				Helper.Log("Endless Spawn Wave: " + spawnLevel);
			}
		}
		else
		{
			// An unknown wave number falls back to a random pick among the valid keys.
			Helper.LogWarning("Missing SpawnLevel for endless: " + spawnLevel + ", trying again.");
			RandomEndlessSpawn();
		}
	}

	public int GetCollectPercent(int collected)
	{
		var percent = 0;

		if (collected > 0 && totalDrop > 0)
		{
			// Rounded to the nearest percent, e.g. 7 of 9 gives 78. Values above totalDrop give
			// more than 100.
			percent = Mathf.RoundToInt(100f * collected / totalDrop);
		}

		return percent;
	}

	public void KilledEnemy()
	{
		enemiesKilled++;

		if (levelType == LevelTypes.endless)
		{
			// Only endless mode adds score for kills.
			endlessScore += Settings.endlessKillScore;
		}
	}

	/// <summary>
	/// Random.Range(0, 100) yields 0 to 99, so curChance is the hit percentage. A hit above
	/// defaultChance resets the chance to it, and a hit at or below it drops to 80% of it. A miss
	/// below default resets to default; otherwise the chance grows by 10%. With default 20: a miss
	/// gives 22, another miss 24, a hit 20, a hit 16, then a miss 20. Types missing from either
	/// table never drop, and currentDropChance starts with gold only.
	/// </summary>
	public bool DropChance(CollectableTypes objectType, int defaultChance)
	{
		if (!Settings.defaultDropChance.ContainsKey(objectType) ||
			!currentDropChance.ContainsKey(objectType))
		{
			return false;
		}

		var curChance = currentDropChance[objectType];
		var maxRange = 100;
		var rnd = Random.Range(0, maxRange);
		if (rnd < curChance)
		{
			if (curChance > defaultChance)
			{
				currentDropChance[objectType] = defaultChance;
			}
			else
			{
				currentDropChance[objectType] = Mathf.RoundToInt(defaultChance * 0.8f);
			}

			return true;
		}
		else
		{
			if (curChance < defaultChance)
			{
				currentDropChance[objectType] = defaultChance;
			}
			else
			{
				currentDropChance[objectType] = Mathf.RoundToInt(curChance * 1.1f);
			}

			return false;
		}
	}
}
