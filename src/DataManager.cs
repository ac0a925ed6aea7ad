/*
 * Keeps the game's persistent progress in one static SaveData object and answers queries and
 * updates on it. It covers levels and loadout selection for units, towers and skills, collectable
 * counters, level results, endless scores and the full-version flag. Load must run first: it
 * decrypts the stored PlayerPrefs entry into saveData, then CheckIntegrity adds an entry for each
 * enum value, which the getters and setters rely on to find entries by type. SaveLevelData turns
 * the finished run in GameManager.playData into counters, stars, unlocks and a diamond bonus, then
 * calls Save to write the encrypted JSON back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public static class DataManager
{
	private static bool playedALevel {get; set;}
	private static int playedALevelNum {get; set;}
	/// <summary>
	/// Set false at the start of Load and true only after CheckIntegrity has run, so it turns true
	/// only once saveData has been filled and padded.
	/// </summary>
	public static bool loadComplete {get; private set;}
	private static string dKey = "SAVE_DATA_KEY_00";
	/// <summary>
	/// Load overwrites this instance in place and never replaces it, so the same object is used
	/// before and after loading.
	/// </summary>
	public static SaveData saveData = new SaveData();

	/// <summary>
	/// Written by SaveLevelData: the normal level's result, or victory for an endless run; other
	/// level types leave the previous value.
	/// </summary>
	public static LevelResults lastLevelResult = LevelResults.none;
	/// <summary>
	/// Diamond bonus credited by the last SaveLevelData call. It is reset to 0 at the start of that
	/// call, so tutorial and endless runs report 0.
	/// </summary>
	public static int lastBonus {get; private set;}

	///////////////////////////////////  NPC  ///////////////////////////////////
	public static int GetLevel(ObjectKinds kind, int type)
	{
		// -1 marks that no entry was found, which is kept apart from a real stored level of 0.
		int lv = -1;

		if(saveData != null)
		{
			// Player and unit kinds share the units list; any other kind leaves lv at -1 and ends
			// at the warning.
			switch(kind)
			{
			case ObjectKinds.player:
			case ObjectKinds.unit:
				if(saveData.units != null)
				{
					SaveData.Unit npc = saveData.units.GetValue(type);
					if(npc != null)
					{
						lv = npc.level;
					}
				}
				break;
			case ObjectKinds.tower:
				if(saveData.towers != null)
				{
					SaveData.Tower npc = saveData.towers.GetValue(type);
					if(npc != null)
					{
						lv = npc.level;
					}
				}
				break;
			case ObjectKinds.skill:
				if(saveData.skills != null)
				{
					SaveData.Skill npc = saveData.skills.GetValue(type);
					if(npc != null)
					{
						lv = npc.level;
					}
				}
				break;
			}
		}

		if(lv >= 0)
		{
			// The player and the farmer never report below level 1; every other kind can be 0,
			// meaning still locked.
			if(kind == ObjectKinds.player || (kind == ObjectKinds.unit && type == (int)UnitTypes.farmer))
			{
				return Mathf.Clamp(lv, 1, Settings.maxUpgradeLevel);
			}
			else
			{
				return Mathf.Clamp(lv, 0, Settings.maxUpgradeLevel);
			}
		}
		else
		{
			// A missing entry reads as 0, the same value as a locked object.
			Helper.LogWarning("Missing Npc SaveData for: " + kind + ", enum id: " + type );
			return 0;
		}
	}


	/// <summary>
	/// Returns true only when an entry for the type exists. With increase, the level rises by
	/// amount but never drops: level 3 with amount -1 gives Clamp(2, 3, max) = 3. Without increase,
	/// amount is stored directly, clamped to 0..maxUpgradeLevel. Unlike GetLevel, no floor of 1 for
	/// the player or farmer is applied here.
	/// </summary>
	public static bool SetLevel(ObjectKinds kind, int type, int amount, bool increase = true)
	{
		if(saveData != null)
		{
			switch(kind)
			{
			case ObjectKinds.player:
			case ObjectKinds.unit:
				if(saveData.units != null)
				{
					SaveData.Unit npc = saveData.units.GetValue(type);
					if(npc != null)
					{
						if(increase)
						{
							npc.level = Mathf.Clamp(npc.level + amount, npc.level, Settings.maxUpgradeLevel);
						}
						else
						{
							npc.level = Mathf.Clamp(amount, 0, Settings.maxUpgradeLevel);
						}
						return true;
					}
				}
				break;
			case ObjectKinds.tower:
				if(saveData.towers != null)
				{
					SaveData.Tower npc = saveData.towers.GetValue(type);
					if(npc != null)
					{
						if(increase)
						{
							npc.level = Mathf.Clamp(npc.level + amount, npc.level, Settings.maxUpgradeLevel);
						}
						else
						{
							npc.level = Mathf.Clamp(amount, 0, Settings.maxUpgradeLevel);
						}
						return true;
					}
				}
				break;
			case ObjectKinds.skill:
				if(saveData.skills != null)
				{
					SaveData.Skill npc = saveData.skills.GetValue(type);
					if(npc != null)
					{
						if(increase)
						{
							npc.level = Mathf.Clamp(npc.level + amount, npc.level, Settings.maxUpgradeLevel);
						}
						else
						{
							npc.level = Mathf.Clamp(amount, 0, Settings.maxUpgradeLevel);
						}
						return true;
					}
				}
				break;
			}
		}

		Helper.LogWarning("Missing Npc SaveData for: " + kind + ", enum id: " + type );
		return false;
	}


	/// <summary>
	/// Rewrites the selected flag of every entry in the three lists. An entry is marked when its
	/// type is in the matching list and fewer than selectableAmounts of that kind have been marked
	/// so far, in save-list order. Every other entry is cleared, including all entries of a kind
	/// whose key is missing from selected. Levels are not checked here; GetSelected filters locked
	/// entries out.
	/// </summary>
	public static void SetSelected(Dictionary<ObjectKinds, List<int> > selected)
	{
		if(saveData != null && selected != null)
		{
			if(saveData.units != null)
			{
				// The counter caps how many get marked at the selectable amount.
				int i = 0;
				foreach(SaveData.Unit npc in saveData.units)
				{
					if(i < Settings.selectableAmounts[ObjectKinds.unit] && 
						selected.ContainsKey(ObjectKinds.unit) && selected[ObjectKinds.unit].Contains((int)npc.type) )
					{
						npc.selected = true;
						i++;
					}
					else
					{
						npc.selected = false;
					}
				}
			}
			if(saveData.towers != null)
			{
				int i = 0;
				foreach(SaveData.Tower npc in saveData.towers)
				{
					if(i < Settings.selectableAmounts[ObjectKinds.tower] && 
						selected.ContainsKey(ObjectKinds.tower) && selected[ObjectKinds.tower].Contains((int)npc.type) )
					{
						npc.selected = true;
						i++;
					}
					else
					{
						npc.selected = false;
					}
				}
			}
			if(saveData.skills != null)
			{
				int i = 0;
				foreach(SaveData.Skill npc in saveData.skills)
				{
					if(i < Settings.selectableAmounts[ObjectKinds.skill] && 
						selected.ContainsKey(ObjectKinds.skill) && selected[ObjectKinds.skill].Contains((int)npc.type) )
					{
						npc.selected = true;
						i++;
					}
					else
					{
						npc.selected = false;
					}
				}
			}
		}
	}

	
	public static Dictionary<ObjectKinds, List<int> > GetSelected()
	{
		// The result always holds all three keys, with empty lists when saveData is null, so
		// callers can index it directly.
		Dictionary<ObjectKinds, List<int> > selected = new Dictionary<ObjectKinds, List<int> >(){{ObjectKinds.unit, new List<int>()}, 
						 {ObjectKinds.tower, new List<int>()}, {ObjectKinds.skill, new List<int>()} };
		
		if(saveData != null)
		{
			if(saveData.units != null)
			{
				foreach(SaveData.Unit npc in saveData.units)
				{
					// Only unlocked entries (level above 0) are returned, at most the selectable
					// amount of each kind, in save-list order.
					if(npc.selected && npc.level > 0 && selected[ObjectKinds.unit].Count < Settings.selectableAmounts[ObjectKinds.unit])
					{
						selected[ObjectKinds.unit].Add((int)npc.type);
					}
				}
			}
			if(saveData.towers != null)
			{
				foreach(SaveData.Tower npc in saveData.towers)
				{
					if(npc.selected && npc.level > 0 && selected[ObjectKinds.tower].Count < Settings.selectableAmounts[ObjectKinds.tower])
					{
						selected[ObjectKinds.tower].Add((int)npc.type);
					}
				}
			}
			if(saveData.skills != null)
			{
				foreach(SaveData.Skill npc in saveData.skills)
				{
					if(npc.selected && npc.level > 0 && selected[ObjectKinds.skill].Count < Settings.selectableAmounts[ObjectKinds.skill])
					{
						selected[ObjectKinds.skill].Add((int)npc.type);
					}
				}
			}
		}
		else
		{
			Helper.LogWarning("GetSelected: saveData doeas not exist.");
		}
		
		return selected;
	}


	//////////////////////////////////  Collect  ////////////////////////////////
	public static int GetCollectableAmount(CollectableTypes collectType, AmountTypes amountType = AmountTypes.all)
	{
		if(saveData != null && saveData.collectables != null)
		{
			SaveData.Collectable collectable = saveData.collectables.GetValue(collectType);
			int amount = 0;
			if(collectable != null)
			{
				// AmountTypes.all reads fullAmount; each of the other cases reads the counter of
				// the same name.
				switch (amountType)
				{
					case AmountTypes.all:       amount = collectable.fullAmount; break;
					case AmountTypes.collected: amount = collectable.collected; break;
					case AmountTypes.achieved:  amount = collectable.achieved; break;
					case AmountTypes.bought:    amount = collectable.bought; break;
					case AmountTypes.bonus:     amount = collectable.bonus; break;
					case AmountTypes.spent:     amount = collectable.spent; break;
				}
			}
			
			// A negative stored value is reported as 0, as is a missing entry.
			if(amount > 0){return amount;}
			else{return 0;}
		}
		else
		{
			Helper.LogWarning("Missing Collect SaveData for: " + collectType + ", amountType: " + amountType );
			return 0;
		}
	}


	/// <summary>
	/// With increase, the amount is added, so a negative amount subtracts; otherwise it replaces
	/// the counter. There is no case for AmountTypes.all, so that type falls through to the warning
	/// and returns false, as a missing entry does.
	/// </summary>
	public static bool SetCollectableAmount(CollectableTypes collectType, AmountTypes amountType, int amount, bool increase = true)
	{
		if(saveData != null && saveData.collectables != null)
		{
			SaveData.Collectable collectable = saveData.collectables.GetValue(collectType);
			if(collectable != null)
			{
				switch(amountType)
				{
					case AmountTypes.collected: if(increase){collectable.collected += amount;} else{collectable.collected = amount;} return true;
					case AmountTypes.achieved:  if(increase){collectable.achieved += amount;}  else{collectable.achieved = amount;}  return true;
					case AmountTypes.bought:    if(increase){collectable.bought += amount;}    else{collectable.bought = amount;}    return true;
					case AmountTypes.bonus:     if(increase){collectable.bonus += amount;}     else{collectable.bonus = amount;}     return true;
					case AmountTypes.spent:     if(increase){collectable.spent += amount;}     else{collectable.spent = amount;}     return true;
				}
			}
		}
		
		Helper.LogWarning("Missing Collect SaveData for: " + collectType + ", amountType: " + amountType );
		return false;
	}


	////////////////////////////////  Level Stuff  //////////////////////////////
	public static int GetEndlessHighscore(MapTypes type)
	{
		// A map without endless data reads as score 0.
		if(saveData != null && saveData.endlessLevels != null)
		{
			SaveData.EndlessLevel endless = saveData.endlessLevels.GetValue(type);
			if(endless != null)
			{
				return endless.score;
			}
		}

		return 0;
	}


	/// <summary>
	/// The map number is the 1-based position of type among the MapTypes values. A map counts as
	/// unlocked once the last level of that world has a victory: with 10 levels per world, the
	/// second map value needs a win on level 20. A type not among the enum values returns false.
	/// </summary>
	public static bool IsMapUnlocked(MapTypes type)
	{
		if(saveData != null && saveData.levels != null)
		{
			List<int> mapTypes = Helper.GetEnumValuesAsIntList<MapTypes>();
			if(mapTypes.Contains((int)type))
			{
				int mapNum = (1 + mapTypes.IndexOf((int)type));
				if(saveData.levels.GetValue(Settings.levelsPerWorld * mapNum) is SaveData.Level lv && lv.victory > 0)
				{
					return true;
				}
			}
		}

		return false;
	}


	/// <summary>
	/// An unknown level number reads as not played.
	/// </summary>
	public static bool HasLevelBeenPlayed(int lv)
	{
		bool played = false;
		
		if(saveData != null && saveData.levels != null)
		{
			SaveData.Level level = saveData.levels.GetValue(lv);
			if(level != null)
			{
				played  = level.played;
			}
		}
		
		return played;
	}


	public static int GetLevelStarAmount(int lv)
	{
		int stars = 0;
		
		if(saveData != null && saveData.levels != null)
		{
			SaveData.Level level = saveData.levels.GetValue(lv);
			if(level != null)
			{
				stars = level.stars;
			}
		}
		
		return stars;
	}


	/// <summary>
	/// Returns -1 when no level has been played, so callers can tell that apart from level 0.
	/// </summary>
	public static int GetHighestLevelPlayed()
	{
		int lv = -1;
		
		if(saveData != null && saveData.levels != null)
		{
			foreach(SaveData.Level level in saveData.levels)
			{
				if(level.played && level.lv > lv)
				{
					lv = level.lv;
				}
			}
		}

		return lv;
	}


	/// <summary>
	/// Runs the same scan, restricted to played levels with at least one victory; returns -1 when
	/// there are none.
	/// </summary>
	public static int GetHighestVictoryLevelPlayed()
	{
		int lv = -1;
		
		if(saveData != null && saveData.levels != null)
		{
			foreach(SaveData.Level level in saveData.levels)
			{
				if(level.played && level.victory > 0 && level.lv > lv)
				{
					lv = level.lv;
				}
			}
		}

		return lv;
	}


	public static int GetTotalStars()
	{
		int amount = 0;

		if(saveData != null && saveData.levels != null)
		{
			foreach(SaveData.Level level in saveData.levels)
			{
				amount += level.stars;
			}
		}

		return amount;
	}


	public static int GetVictoryAmount(int lv)
	{
		int amount = 0;
		
		if(saveData != null && saveData.levels != null)
		{
			SaveData.Level level = saveData.levels.GetValue(lv);
			if(level != null)
			{
				amount = level.victory;
			}
		}
		
		return amount;
	}


	/// <summary>
	/// Returns without effect when there is no playData or level list. Otherwise it adds the run's
	/// kills and every collected amount to the saved counters, records the outcome for normal or
	/// endless levels, and saves once at the end, so callers need not call Save.
	/// </summary>
	public static void SaveLevelData()
	{
		if(GameManager.playData == null || saveData == null || saveData.levels == null)
		{
			return;
		}

		playedALevel = true;
		playedALevelNum ++;
		saveData.enemiesKilled += GameManager.playData.enemiesKilled;

		int collectedDiamond = 0;
		lastBonus = 0;

		// collectedDiamond sums the diamond entries; it drives both the star count and the bonus
		// below.
		foreach(KeyValuePair<CollectableTypes, int> collectable in GameManager.playData.collectAmount)
		{
			if(collectable.Key == CollectableTypes.diamond){collectedDiamond += collectable.Value;}
			
			SetCollectableAmount(collectable.Key, AmountTypes.collected, collectable.Value, true);
		}

		if(GameManager.playData.levelType == LevelTypes.normal)
		{	
			lastLevelResult = GameManager.playData.levelResult;
			
			int lv = GameManager.playData.level;
			SaveData.Level level = saveData.levels.GetValue(lv);
			if(level != null)
			{
				if(GameManager.playData.levelResult == LevelResults.victory)
				{
					level.victory ++;
					
					// Runs on every victory, but CheckUnlock only unlocks once, because later
					// calls find the object already at level 1 or more.
					CheckUnlock(lv);
					
					if(!GameManager.playData.tutorial)
					{
						// The stars' setter keeps the higher count, so a weaker replay does not
						// lower it.
						level.stars = CalcStarsAmount(GameManager.playData.GetCollectPercent(collectedDiamond));

						if(level.victory == 1)
						{
							// (lv - 1)/levelsPerWorld is integer division, so Ceil adds nothing: level
							// 25 with 8 diamonds gives 8 * (2 + 1) = 24 on the first win.
							lastBonus = (int)(collectedDiamond * (Mathf.Ceil((lv - 1)/Settings.levelsPerWorld) + 1));
							SetCollectableAmount(CollectableTypes.diamond, AmountTypes.bonus, lastBonus, true);
						}
						else
						{
							// Repeat wins pay 0.75 per world index. With the numbers above, a
							// repeat gives 8 * 2 * 0.75 = 12. In the first world the index is 0,
							// so repeats there pay nothing.
							lastBonus = (int)(collectedDiamond * (Mathf.Ceil((lv - 1)/Settings.levelsPerWorld) * 0.75));
							SetCollectableAmount(CollectableTypes.diamond, AmountTypes.bonus, lastBonus, true);
						}
					}
				}
				else if(GameManager.playData.levelResult == LevelResults.defeat)
				{
					level.defeat ++;
					
					if(!GameManager.playData.tutorial)
					{
						// A defeat pays 0.9 per world index, truncated by the int cast: 8 diamonds
						// at world index 2 gives 14.4, stored as 14.
						lastBonus = (int)(collectedDiamond * (Mathf.Ceil((lv - 1)/Settings.levelsPerWorld) * 0.9));
						SetCollectableAmount(CollectableTypes.diamond, AmountTypes.bonus, lastBonus, true);
					}
				}
			}

			level.played = true;
		}
		else if(GameManager.playData.levelType == LevelTypes.endless)
		{	
			// Endless runs always count as a victory; the score's setter keeps the higher score.
			lastLevelResult = LevelResults.victory;
			
			// playData.mapType selects the entry; a map without one leaves every score untouched.
			SaveData.EndlessLevel endless = saveData.endlessLevels.GetValue(GameManager.playData.mapType);
			if(endless != null)
			{
				endless.score = GameManager.playData.endlessScore;
				endless.played = true;
			}
		}

		Save();
	}


	/// <summary>
	/// Looks for the unit (the farmer excluded) whose unlockLevel equals lv, then a tower, then a
	/// skill. A later category is searched only when no earlier one matched, and within a category
	/// the last match in dictionary order wins. The object is raised to level 1 only while it is
	/// still below 1 or under the debug setting. The UI unlock info is set only after SetLevel
	/// succeeds and showUnlockWindow is true.
	/// </summary>
	public static void CheckUnlock(int lv, bool showUnlockWindow = true)
	{
		ObjectKinds objectKind = ObjectKinds.unit;
		int objectType = -1;
		
		foreach(KeyValuePair<UnitTypes, GameData.NpcData> unit in GameData.units)
		{
			if(unit.Key != UnitTypes.farmer)
			{
				if(unit.Value.unlockLevel == lv)
				{
					objectKind = ObjectKinds.unit;
					objectType = (int)unit.Key;
				}
			}
		}
		
		if(objectType < 0)
		{
			foreach(KeyValuePair<TowerTypes, GameData.NpcData> tower in GameData.towers)
			{
				if(tower.Value.unlockLevel == lv)
				{
					objectKind = ObjectKinds.tower;
					objectType = (int)tower.Key;
				}
			}
		}
		
		if(objectType < 0)
		{
			foreach(KeyValuePair<SkillTypes, GameData.SkillData> skill in GameData.skills)
			{
				if(skill.Value.unlockLevel == lv)
				{
					objectKind = ObjectKinds.skill;
					objectType = (int)skill.Key;
				}
			}
		}
		
		if(objectType >= 0)
		{
			if(GetLevel(objectKind, objectType) < 1 || (Settings.debug && Settings.showAlreadyUnlockedWindows))
			{
				if(SetLevel(objectKind, objectType, 1, false))
				{
					if(showUnlockWindow)
					{
						UI.UnlockWindow.unlockInfo = new UI.UnlockWindow.UnlockInfo(objectKind, objectType);
					}
				}
				else
				{
					Helper.LogWarning("Could not save level for: " + objectKind + ", enum id: " + objectType );
				}
			}
		}
	}


	/// <summary>
	/// Returns 3 for 76 and above, 2 for 51 to 75, and 1 for anything lower, including 0, so a
	/// counted victory never earns fewer than 1 star.
	/// </summary>
	public static int CalcStarsAmount(int collectedPercent)
	{
		if(collectedPercent >= 76)
		{
			return 3;
		}
		else if(collectedPercent >= 51)
		{
			return 2;
		}
		else
		{
			return 1;
		}
	}


	///////////////////////////////  Save & Load  ///////////////////////////////
	public static bool IsFullVersion()
	{
		if(saveData != null)
		{
			// Relies on fullVersion being set, which CheckIntegrity ensures after Load.
			return saveData.fullVersion.unlocked;
		}
		else
		{
			return false;
		}
	}


	public static void SetFullVersion()
	{
		if(saveData != null)
		{
			saveData.fullVersion.unlocked = true;
		}
	}


	/// <summary>
	/// Serializes saveData to JSON, encrypts it with dKey and stores it under the PlayerPrefs key
	/// "d", which Load reads. If serialization throws or either step gives an empty string, nothing
	/// is written and the previously stored data stays.
	/// </summary>
	public static void Save()
	{
		if(saveData != null)
		{
			string jsonData = null;

			try
			{
				jsonData = JsonUtility.ToJson(saveData);
			}
			catch(Exception e)
			{
				Helper.LogWarning(e.ToString());
			}

			if(!string.IsNullOrEmpty(jsonData))
			{	
				jsonData = Helper.Encrypt(jsonData, dKey);

				if(!string.IsNullOrEmpty(jsonData))
				{
					PlayerPrefs.SetString("d", jsonData);
					PlayerPrefs.Save();
				}
			}
		}
		else
		{
			Helper.LogWarning("SaveData is null");
		}
	}


	public static void  Load()
	{
		loadComplete = false;

		string jsonData = PlayerPrefs.GetString("d", null);
		
		// A missing entry or a failed decryption leaves saveData as it was, so CheckIntegrity
		// supplies the defaults.
		if(!string.IsNullOrEmpty(jsonData))
		{
			jsonData = Helper.Decrypt(jsonData, dKey);

			if(!string.IsNullOrEmpty(jsonData))
			{
				try
				{
					// FromJsonOverwrite fills the existing object, so fields absent from the JSON
					// keep their current values; a parse error is only logged.
					JsonUtility.FromJsonOverwrite(jsonData, saveData);
				}
				catch(Exception e)
				{
					Helper.LogWarning(e.ToString());
				}
			}
		}
		else
		{
			Helper.LogWarning("Json loadData is empty. Normal if first time play.");
		}

		// Runs on every path, first play included, so every list has its entries before
		// loadComplete turns true.
		CheckIntegrity(saveData);
		
		loadComplete = true;
	}


	/// <summary>
	/// Creates each missing part and adds an entry for every enum value not yet present. The
	/// padding loops run only when a list is shorter than its enum, and an existing list is only
	/// appended to, never trimmed or reordered.
	/// </summary>
	public static void CheckIntegrity(SaveData data)
	{
		if(data == null)
		{
			data = new SaveData();
		}

		if(data.gameSettings == null)
		{
			data.gameSettings = new SaveData.GameSettings();

			// A new settings object created on a German-language system gets lang = false; other
			// languages keep the default.
			if(Application.systemLanguage == SystemLanguage.German)
			{
				data.gameSettings.lang = false;
			}
		}

		if(data.fullVersion == null)
		{
			data.fullVersion = new SaveData.FullVersion();
		}
		
		if(data.levels == null)
		{
			data.levels = new List<SaveData.Level>();
		}

		int levelsAmount = Settings.worldsAmount * Settings.levelsPerWorld;
		if(data.levels.Count < levelsAmount)
		{
			// The loop covers 0 through levelsAmount inclusive, so a fresh list gets levelsAmount
			// + 1 entries keyed by level number.
			for(int i=0; i <= levelsAmount; i ++)
			{
				if(!data.levels.ContainsKey(i))
				{
					data.levels.Add(new SaveData.Level(i));
				}
			}
		}

		if(data.endlessLevels == null)
		{
			data.endlessLevels = new List<SaveData.EndlessLevel>();
		}
		
		int[] mapTypes = Helper.GetEnumValuesAsInt<MapTypes>();
		if(data.endlessLevels.Count < mapTypes.Length)
		{
			foreach(int mapType in mapTypes)
			{
				if(!data.endlessLevels.ContainsKey(mapType))
				{
					data.endlessLevels.Add(new SaveData.EndlessLevel((MapTypes)mapType));
				}
			}
		}
		
		if(data.collectables == null)
		{
			data.collectables = new List<SaveData.Collectable>();
		}

		int[] collectableTypes = Helper.GetEnumValuesAsInt<CollectableTypes>();
		if(data.collectables.Count < collectableTypes.Length)
		{
			foreach(int collectableType in collectableTypes)
			{
				if(!data.collectables.ContainsKey(collectableType))
				{
					data.collectables.Add(new SaveData.Collectable((CollectableTypes)collectableType));
					
					// The starting bonus of boostStartAmount is written only while a missing
					// diamond entry is being added.
					if(collectableType == (int)CollectableTypes.diamond)
					{
						data.collectables[collectableType].bonus = Settings.boostStartAmount;
					}
				}
			}
		}
		
		if(data.units == null)
		{
			data.units = new List<SaveData.Unit>();
		}

		int[] unitTypes = Helper.GetEnumValuesAsInt<UnitTypes>();
		if(data.units.Count < unitTypes.Length)
		{
			foreach(int unitType in unitTypes)
			{
				if(!data.units.ContainsKey(unitType))
				{
					data.units.Add(new SaveData.Unit((UnitTypes)unitType));
					
					if(unitType == (int)UnitTypes.farmer || unitType == (int)UnitTypes.player)
					{
						// Writes through the static saveData instead of data, so the farmer and the
						// player start at level 1 only when data is saveData.
						SetLevel(ObjectKinds.unit, unitType, 1, true);
					}
				}
			}
		}

		if(data.towers == null)
		{
			data.towers = new List<SaveData.Tower>();
		}

		int[] towerTypes = Helper.GetEnumValuesAsInt<TowerTypes>();
		if(data.towers.Count < towerTypes.Length)
		{
			foreach(int towerType in towerTypes)
			{
				if(!data.towers.ContainsKey(towerType))
				{
					data.towers.Add(new SaveData.Tower((TowerTypes)towerType));
				}
			}
		}

		if(data.skills == null)
		{
			data.skills = new List<SaveData.Skill>();
		}
		
		int[] skillTypes = Helper.GetEnumValuesAsInt<SkillTypes>();
		if(data.skills.Count < skillTypes.Length)
		{
			foreach(int skillType in skillTypes)
			{
				if(!data.skills.ContainsKey(skillType))
				{
					data.skills.Add(new SaveData.Skill((SkillTypes)skillType));
				}
			}
		}
	}
}
