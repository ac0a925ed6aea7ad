/*
 * Keeps reusable scene objects per kind and numeric type: idle instances sit in objectPoolTable
 * and handed-out ones in objectListTable, both keyed by ObjectKinds and then type. Spawn methods
 * take an instance through GetTransFromPool, which builds two more through PrepareObject when the
 * idle list is empty; most then look up its component in a GameManager table, position it and, for
 * some kinds, start it. RemoveObject reverses this by parking the object and returning it to the
 * idle list. Enemies and units also claim a lane slot and a sorting slot from shared counters,
 * which RemoveNpcOffset releases. The Prepare coroutines prefill pools before play and wait until
 * every new object is tagged "init" through ObjectInitDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
	public static ObjectPool instance { get; private set; }
	public RuntimeAnimatorController npcAnimController;

	/// <summary>
	/// Handed-out instances per kind and type. GetTransFromPool adds to it and RemoveObject takes
	/// from it. PrepareObject creates its inner entries together with objectPoolTable's, so both
	/// tables share the same keys.
	/// </summary>
	public static Dictionary<ObjectKinds, Dictionary<int, List<Transform>>> objectListTable { get; private set; }
	/// <summary>
	/// Idle instances waiting to be spawned; index 0 of each list is the next one handed out.
	/// </summary>
	public static Dictionary<ObjectKinds, Dictionary<int, List<Transform>>> objectPoolTable { get; private set; }
	private Transform thisTransform { get; set; }
	/// <summary>
	/// Per-lane counts of live enemies (right) and units (left), each with Settings.posOffsetAmount
	/// entries. NewOffset picks the least used lane and RemoveNpcOffset decrements it.
	/// </summary>
	private static int[] rightPosOffsets { get; set; }
	private static int[] leftPosOffsets { get; set; }
	/// <summary>
	/// One row per lane, each holding Settings.layerOrderOffsetAmount counters for sorting slots
	/// within that lane.
	/// </summary>
	private static List<int[]> layerOrderOffsets { get; set; }
	/// <summary>
	/// Skill types that have no prefab to load, so PrepareSelectedObjects skips pooling them.
	/// </summary>
	private static Dictionary<ObjectKinds, List<int>> noPrefab =
		new Dictionary<ObjectKinds, List<int>>
		{
			{ ObjectKinds.skill, new List<int>() { (int)SkillTypes.spreadFire, (int)SkillTypes.feelThePower, (int)SkillTypes.invulnerable } },
		};

	void Awake()
	{
		// Only the first instance sets up the shared static tables; a later ObjectPool leaves them
		// and the instance reference untouched.
		if (instance == null)
		{
			instance = this;
			objectListTable = new Dictionary<ObjectKinds, Dictionary<int, List<Transform>>>();
			objectPoolTable = new Dictionary<ObjectKinds, Dictionary<int, List<Transform>>>();
			rightPosOffsets = new int[Settings.posOffsetAmount];
			leftPosOffsets = new int[Settings.posOffsetAmount];
			layerOrderOffsets = new List<int[]>();

			for (int i = 0; i < Settings.posOffsetAmount; i++)
			{
				layerOrderOffsets.Add(new int[Settings.layerOrderOffsetAmount]);
			}
		}
	}

	void Start()
	{
		// Cached as the parent for pooled objects; PrepareObject and RemoveObject reach it only
		// through instance.
		thisTransform = transform;
	}

	/// <summary>
	/// Drops all references to pooled and active objects without destroying them; the lane and
	/// sorting counters are not reset here.
	/// </summary>
	public static void ResetPool()
	{
		objectListTable.Clear();
		objectPoolTable.Clear();
	}

	/// <summary>
	/// Returns null when nothing could be loaded for the kind and type; otherwise it only moves the
	/// object, with no component lookup or start call.
	/// </summary>
	public static Transform SpawnSimple(ObjectKinds kind, int type, Vector3 pos = new Vector3())
	{
		var trans = GetTransFromPool(kind, type);
		if (trans != null)
		{
			trans.position = pos;
		}

		return trans;
	}

	public static Enemy SpawnEnemy(EnemyTypes type, int dropAmount, float protectionTime = 0)
	{
		var trans = GetTransFromPool(ObjectKinds.enemy, (int)type);
		if (trans == null)
		{
			return null;
		}

		Npc npc;
		if (!GameManager.npcTable.TryGet(trans, out npc) || npc.character == null || npc.enemyController == null)
		{
			return null;
		}

		// Claims the least used lane and a sorting slot inside it; RemoveObject releases both when
		// the enemy goes back to the pool.
		var offset = NewOffset(rightPosOffsets);
		npc.SetOffset(offset, NewLayerOrderOffset(offset));
		npc.enemyController.dropAmount = dropAmount;
		// Protection lasts until this time stamp, counted from the moment of spawning.
		npc.enemyController.protectionTimeStamp = Time.time + protectionTime;
		// The enemy is placed one collider width right of enemyStartPos. In y it is raised by half
		// the collider height minus the collider's y offset, then lowered by lane times
		// posOffsetMultiplier; for example, lane 2 with a multiplier of 0.1 sits 0.2 lower than
		// lane 0.
		trans.position = new Vector3(Settings.enemyStartPos.x + npc.character.thisCollider.bounds.size.x,
										Settings.enemyStartPos.y + npc.character.thisCollider.bounds.size.y * 0.5f - npc.character.thisCollider.offset.y - offset * Settings.posOffsetMultiplier);
		npc.DefaultStart();
		GameManager.npcActive.TryAdd(npc);
		return npc.enemyController;
	}

	public static Unit SpawnUnit(UnitTypes type)
	{
		var trans = GetTransFromPool(ObjectKinds.unit, (int)type);
		if (trans == null)
		{
			return null;
		}

		Npc npc;
		if (!GameManager.npcTable.TryGet(trans, out npc) || npc.character == null || npc.unitController == null)
		{
			return null;
		}

		var offset = NewOffset(leftPosOffsets);
		npc.SetOffset(offset, NewLayerOrderOffset(offset));
		// Unit x is unitStartPos.x minus the sprite bounds' center plus half their width, which is
		// their right-edge x, so the sprite ends at the start line. Y follows the same collider
		// and lane rule as enemies.
		trans.position = new Vector3(Settings.unitStartPos.x - (npc.character.spriteBounds.center.x + npc.character.spriteBounds.size.x * 0.5f),
										Settings.unitStartPos.y + npc.character.thisCollider.bounds.size.y * 0.5f - npc.character.thisCollider.offset.y - offset * Settings.posOffsetMultiplier);
		npc.DefaultStart();
		GameManager.npcActive.TryAdd(npc);
		return npc.unitController;
	}

	public static Tower SpawnTower(TowerTypes type)
	{
		// Towers are placed at the player's current x, on the fixed tower row.
		return SpawnTowerAtPosition(type, new Vector3(Player.instance.thisTransform.position.x, Settings.towerYPos));
	}

	public static Tower SpawnTowerAtPosition(TowerTypes type, Vector3 position)
	{
		var trans = GetTransFromPool(ObjectKinds.tower, (int)type);
		if (trans == null)
		{
			return null;
		}

		Npc npc;
		if (!GameManager.npcTable.TryGet(trans, out npc) || npc.character == null || npc.towerController == null)
		{
			return null;
		}

		// Raises the given point by half the collider height minus its y offset, so the tower is
		// not centred on it; towers take no lane slot.
		position.y += npc.character.thisCollider.bounds.size.y * 0.5f - npc.character.thisCollider.offset.y;
		trans.position = position;
		npc.DefaultStart();
		GameManager.npcActive.TryAdd(npc);
		return npc.towerController;
	}

	public static Skill SpawnSkill(SkillTypes type, Vector3 pos = new Vector3())
	{
		var trans = GetTransFromPool(ObjectKinds.skill, (int)type);
		if (trans == null)
		{
			return null;
		}

		Skill skill;
		if (!GameManager.skillTable.TryGet(trans, out skill))
		{
			return null;
		}

		trans.position = pos;
		skill.DefaultStart();
		return skill;
	}

	public static Collectable SpawnCollectable(CollectableTypes type, Vector3 pos, float offset, int spriteOrder = 5000, int amount = 1)
	{
		var trans = GetTransFromPool(ObjectKinds.collectable, (int)type);
		if (trans == null)
		{
			return null;
		}

		Collectable collect;
		if (!GameManager.collectableTable.TryGet(trans, out collect))
		{
			return null;
		}

		trans.position = pos;
		// Spawn receives the offset, the sort order (5000 by default) and the amount to carry.
		collect.Spawn(offset, spriteOrder, amount);
		return collect;
	}

	public static Projectile SpawnProjectile(ProjectileTypes type, Vector3 pos = new Vector3())
	{
		var trans = GetTransFromPool(ObjectKinds.projectile, (int)type);
		if (trans == null)
		{
			return null;
		}

		Projectile projectile;
		if (!GameManager.projectileTable.TryGet(trans, out projectile))
		{
			return null;
		}

		trans.position = pos;
		// Registered as active here; RemoveObject unregisters it.
		GameManager.projectileActive.TryAdd(projectile);
		return projectile;
	}

	public static DamageEffect SpawnDamageEffect(EffectTypes type, Vector2 direction, Vector3 pos = new Vector3())
	{
		var trans = GetTransFromPool(ObjectKinds.damageEffect, (int)type);
		if (trans == null)
		{
			return null;
		}

		DamageEffect effect;
		if (!GameManager.damageEffectTable.TryGet(trans, out effect))
		{
			return null;
		}

		trans.position = pos;

		// Only the melee swing and thrust effects are mirrored. X scale is 1 when direction equals
		// Vector2.right and -1 for any other direction, including zero.
		if (type == EffectTypes.meleeSwingDown ||
			type == EffectTypes.meleeSwingDownDouble ||
			type == EffectTypes.meleeSwingUp ||
			type == EffectTypes.meleeThrust ||
			type == EffectTypes.meleeThrustSwing)
		{
			if (direction == Vector2.right)
			{
				trans.localScale = new Vector3(1, trans.localScale.y, trans.localScale.z);
			}
			else
			{
				trans.localScale = new Vector3(-1, trans.localScale.y, trans.localScale.z);
			}
		}

		return effect;
	}

	public static AfflictionEffect SpawnAfflictionEffect(EffectTypes type, Vector3 pos = new Vector3())
	{
		var trans = GetTransFromPool(ObjectKinds.afflictionEffect, (int)type);
		if (trans == null)
		{
			return null;
		}

		AfflictionEffect effect;
		if (!GameManager.afflictionEffectTable.TryGet(trans, out effect))
		{
			return null;
		}

		trans.position = pos;
		return effect;
	}

	/// <summary>
	/// Hands out the first idle instance of the kind and type. A missing or empty idle list makes
	/// PrepareObject build 2 more, so the pool grows on demand. If loading fails the list stays
	/// empty and null is returned. The chosen transform moves from the idle list to the active
	/// list.
	/// </summary>
	public static Transform GetTransFromPool(ObjectKinds kind, int type)
	{
		List<Transform> list;
		if (!objectPoolTable.TryGet(kind, type, out list) || list == null || list.Count == 0)
		{
			PrepareObject(kind, type, 2);
			objectPoolTable.TryGet(kind, type, out list);
		}

		if (list != null && list.Count > 0)
		{
			Transform trans = list[0];
			List<Transform> active;
			if (objectListTable.TryGet(kind, type, out active))
			{
				active.Add(trans);
			}

			list.Remove(trans);
			return trans;
		}

		return null;
	}

	/// <summary>
	/// Returns the index of the smallest counter and increments it, with ties going to the lowest
	/// index. For example, {2,1,1} returns 1 and becomes {2,2,1}. Because the starting record is
	/// 100, index 0 is used when every counter is 100 or more.
	/// </summary>
	private static int NewOffset(int[] posOffsets)
	{
		int record = 100;
		int index = 0;
		for (int i = 0; i < posOffsets.Length; i++)
		{
			if (posOffsets[i] < record)
			{
				index = i;
				record = posOffsets[i];
			}
		}
		posOffsets[index] += 1;

		return index;
	}

	/// <summary>
	/// Makes the same least-used choice as NewOffset, but among the sorting slots in the given
	/// lane's row.
	/// </summary>
	private static int NewLayerOrderOffset(int offset)
	{
		int record = 100;
		int index = 0;
		for (int i = 0; i < layerOrderOffsets[offset].Length; i++)
		{
			if (layerOrderOffsets[offset][i] < record)
			{
				index = i;
				record = layerOrderOffsets[offset][i];
			}
		}
		layerOrderOffsets[offset][index] += 1;

		return index;
	}

	/// <summary>
	/// Prefills 20 gold and 20 diamond collectables, waiting for the first batch to finish
	/// initialising before building the second.
	/// </summary>
	public IEnumerator PrepareBasic()
	{
		yield return StartCoroutine(WaitForObjectInit(PrepareObject(ObjectKinds.collectable, (int)CollectableTypes.gold, 20)));
		yield return StartCoroutine(WaitForObjectInit(PrepareObject(ObjectKinds.collectable, (int)CollectableTypes.diamond, 20)));
	}

	public IEnumerator PrepareEnemies(PlayData playData)
	{
		// Each enemy type gets a pool as large as its number of spawn entries. For example,
		// entries A, A, B prepare two A and one B. Endless mode merges every wave list, so a type
		// is counted once per entry across all waves.
		var spawnList = new List<GameData.SpawnData>();
		var enemiesToPrepare = new Dictionary<EnemyTypes, int>();

		if (playData.levelType == LevelTypes.endless)
		{
			foreach (var list in playData.endlessSpawnLists)
			{
				spawnList.AddRange(list.Value);
			}
		}
		else
		{
			spawnList = playData.spawnList;
		}

		foreach (var spawnData in spawnList)
		{
			if (!enemiesToPrepare.ContainsKey(spawnData.enemyType))
			{
				enemiesToPrepare.Add(spawnData.enemyType, 1);
			}
			else
			{
				enemiesToPrepare[spawnData.enemyType]++;
			}
		}

		foreach (var enemy in enemiesToPrepare)
		{
			yield return StartCoroutine(WaitForObjectInit(PrepareObject(ObjectKinds.enemy, (int)enemy.Key, enemy.Value)));
		}
	}

	public IEnumerator PrepareSelectedObjects()
	{
		// Pools 20 of each selected unit, 10 of each tower and 2 of each skill; a null selection
		// skips that kind.
		var unitsSelected = UI.Level.GetSelectedFinal(ObjectKinds.unit);
		if (unitsSelected != null)
		{
			foreach (var type in unitsSelected)
			{
				yield return StartCoroutine(WaitForObjectInit(PrepareObject(ObjectKinds.unit, type, 20)));
			}
		}

		var towersSelected = UI.Level.GetSelectedFinal(ObjectKinds.tower);
		if (towersSelected != null)
		{
			foreach (var type in towersSelected)
			{
				yield return StartCoroutine(WaitForObjectInit(PrepareObject(ObjectKinds.tower, type, 10)));
			}
		}

		var skillsSelected = UI.Level.GetSelectedFinal(ObjectKinds.skill);
		if (skillsSelected != null)
		{
			foreach (var type in skillsSelected)
			{
				if (noPrefab.ContainsKey(ObjectKinds.skill) &&
					noPrefab[ObjectKinds.skill].Contains(type))
				{
					continue;
				}
				yield return StartCoroutine(WaitForObjectInit(PrepareObject(ObjectKinds.skill, type, 2)));
			}
		}
	}

	public IEnumerator PrepareProjectiles()
	{
		var projectiles = new Dictionary<ProjectileTypes, int>();

		// Counts one projectile per NPC that has a projectile type, so only NPCs already in
		// GameManager.npcTable when this runs are counted.
		foreach (var npc in GameManager.npcTable.Values)
		{
			if (npc.baseStats.projectileType == ProjectileTypes.none)
			{
				continue;
			}

			if (!projectiles.ContainsKey(npc.baseStats.projectileType))
			{
				projectiles.Add(npc.baseStats.projectileType, 1);
			}
			else
			{
				projectiles[npc.baseStats.projectileType]++;
			}
		}

		foreach (var projectile in projectiles)
		{
			yield return StartCoroutine(WaitForObjectInit(PrepareObject(ObjectKinds.projectile, (int)projectile.Key, projectile.Value)));
		}
	}

	public IEnumerator PrepareDamageEffects()
	{
		var dmgEffects = new Dictionary<EffectTypes, int>();
		// Death starts at 0 and gains one per NPC below, so each NPC gets a death effect. With no
		// NPCs, PrepareObject is asked for 0 and WaitForObjectInit ends at once on the empty list.
		dmgEffects.Add(EffectTypes.death, 0);

		foreach (var npc in GameManager.npcTable.Values)
		{
			var type = npc.baseStats.attackData.damageEffectType;
			if (type != EffectTypes.none)
			{
				if (!dmgEffects.ContainsKey(type))
				{
					dmgEffects.Add(type, 1);
				}
				else
				{
					dmgEffects[type]++;
				}
			}
			dmgEffects[EffectTypes.death]++;
		}

		foreach (var dmgEffect in dmgEffects)
		{
			yield return StartCoroutine(WaitForObjectInit(PrepareObject(ObjectKinds.damageEffect, (int)dmgEffect.Key, dmgEffect.Value)));
		}
	}

	public IEnumerator PrepareAfflictionEffects()
	{
		var afflictionEffects = new Dictionary<EffectTypes, int>();

		foreach (var npc in GameManager.npcTable.Values)
		{
			var type = npc.baseStats.attackData.damageEffectType;
			// Only these six types get affliction pools; for any other type, continue moves on to
			// the next NPC.
			switch (type)
			{
				case EffectTypes.fire:
				case EffectTypes.strength:
				case EffectTypes.poison:
				case EffectTypes.weakness:
				case EffectTypes.magic:
				case EffectTypes.heal:
					break;
				default:
					continue;
			}

			if (!afflictionEffects.ContainsKey(type))
			{
				afflictionEffects.Add(type, 1);
			}
			else
			{
				afflictionEffects[type]++;
			}
		}

		foreach (var afflictionEffect in afflictionEffects)
		{
			yield return StartCoroutine(WaitForObjectInit(PrepareObject(ObjectKinds.afflictionEffect, (int)afflictionEffect.Key, afflictionEffect.Value)));
		}
	}

	/// <summary>
	/// Loads the resource once and builds amount copies, each nested as a root named after the
	/// resource, then a "Character" child, then the instance. Roots go under the pool object when
	/// one exists and are parked at y -50. Both tables get their kind and type entries together,
	/// each root joins the idle list, and the component matching kind is added and initialised with
	/// type (affliction effects also get true). An unloadable resource returns an empty list.
	/// </summary>
	public static List<GameObject> PrepareObject(ObjectKinds kind, int type, int amount = 1)
	{
		var objectList = new List<GameObject>();

		Object obj = Helper.LoadResource(kind, type);
		if (obj != null)
		{
			for (int i = 0; i < amount; i++)
			{
				if (Instantiate(obj, new Vector2(0, 0), Quaternion.identity) is GameObject gObj)
				{
					objectList.Add(new GameObject(obj.name));
					var character = new GameObject("Character");
					character.transform.SetParent(objectList[i].transform);
					gObj.transform.SetParent(character.transform);

					if (instance != null)
					{
						objectList[i].transform.SetParent(instance.thisTransform);
					}
					objectList[i].transform.position = new Vector3(0, -50, 0);

					if (!objectPoolTable.ContainsKey(kind))
					{
						objectPoolTable.Add(kind, new Dictionary<int, List<Transform>>());
						objectListTable.Add(kind, new Dictionary<int, List<Transform>>());
					}

					if (!objectPoolTable[kind].ContainsKey(type))
					{
						objectPoolTable[kind].Add(type, new List<Transform>());
						objectListTable[kind].Add(type, new List<Transform>());
					}

					objectPoolTable[kind][type].Add(objectList[i].transform);

					switch (kind)
					{
						case ObjectKinds.unit:
							objectList[i].AddComponent<Unit>().Init(type);
							break;
						case ObjectKinds.tower:
							objectList[i].AddComponent<Tower>().Init(type);
							break;
						case ObjectKinds.skill:
							objectList[i].AddComponent<Skill>().Init(type);
							break;
						case ObjectKinds.enemy:
							objectList[i].AddComponent<Enemy>().Init(type);
							break;
						case ObjectKinds.collectable:
							objectList[i].AddComponent<Collectable>().Init(type);
							break;
						case ObjectKinds.projectile:
							objectList[i].AddComponent<Projectile>().Init(type);
							break;
						case ObjectKinds.damageEffect:
							objectList[i].AddComponent<DamageEffect>().Init(type);
							break;
						case ObjectKinds.afflictionEffect:
							objectList[i].AddComponent<AfflictionEffect>().Init(type, true);
							break;
					}
				}
			}
		}

		return objectList;
	}

	public static void RemoveObject(ObjectKinds kind, int type, Transform trans)
	{
		// A spawned object may have been moved to another parent, so it is put back under the pool
		// object and parked at y -50.
		if (instance != null && trans.parent != instance.thisTransform)
		{
			trans.SetParent(instance.thisTransform);
		}

		trans.position = new Vector2(0, -50);

		List<Transform> list;
		if (objectListTable.TryGet(kind, type, out list))
		{
			list.TryRemove(trans);
		}

		List<Transform> pool;
		if (objectPoolTable.TryGet(kind, type, out pool))
		{
			pool.TryAdd(trans);
		}

		// Only units and enemies hold lane and sorting slots; towers leave the active NPC set but
		// have no slot to free.
		if (kind == ObjectKinds.unit ||
			kind == ObjectKinds.tower ||
			kind == ObjectKinds.enemy)
		{
			Npc npc;
			if (GameManager.npcTable.TryGet(trans, out npc))
			{
				GameManager.npcActive.TryRemove(npc);

				if (kind != ObjectKinds.tower)
				{
					RemoveNpcOffset(npc);
				}
			}
		}
		else if (kind == ObjectKinds.collectable)
		{
			// Collectables are put back on the default layer before reuse.
			Helper.SetLayer(trans, (int)Layers.def, null);

			Collectable collect;
			if (GameManager.collectableTable.TryGet(trans, out collect))
			{
				GameManager.collectableActive.TryRemove(collect);
			}
		}
		else if (kind == ObjectKinds.projectile)
		{
			Projectile projectile;
			if (GameManager.projectileTable.TryGet(trans, out projectile))
			{
				GameManager.projectileActive.TryRemove(projectile);
			}
		}
	}

	/// <summary>
	/// Releases the lane and sorting slots recorded on the character, clamping at 0 so a repeated
	/// release cannot go negative. A negative spriteOffset is skipped.
	/// </summary>
	private static void RemoveNpcOffset(Npc npc)
	{
		if (npc.character.spriteOffset >= 0)
		{
			layerOrderOffsets[npc.character.spriteOffset][npc.character.spriteOrderOffset] = Mathf.Clamp(layerOrderOffsets[npc.character.spriteOffset][npc.character.spriteOrderOffset] - 1, 0, 100);

			if (npc.objectKind == ObjectKinds.enemy)
			{
				rightPosOffsets[npc.character.spriteOffset] = Mathf.Clamp(rightPosOffsets[npc.character.spriteOffset] - 1, 0, 100);
			}
			else if (npc.objectKind == ObjectKinds.unit)
			{
				leftPosOffsets[npc.character.spriteOffset] = Mathf.Clamp(leftPosOffsets[npc.character.spriteOffset] - 1, 0, 100);
			}
		}
	}

	/// <summary>
	/// Marks an object as initialised; both WaitForObjectInit coroutines poll the tag for this
	/// value.
	/// </summary>
	public static void ObjectInitDone(GameObject gameObject)
	{
		gameObject.tag = "init";
	}

	/// <summary>
	/// Checks the objects in order and waits one frame at a time until each carries the init tag; a
	/// null or empty list ends at once.
	/// </summary>
	public IEnumerator WaitForObjectInit(List<GameObject> gameObjects)
	{
		if (gameObjects == null || gameObjects.Count == 0)
		{
			yield break;
		}

		foreach (var gameObject in gameObjects)
		{
			while (gameObject.tag != "init")
			{
				yield return null;
			}
		}
	}

	public IEnumerator WaitForObjectInit(GameObject gameObject)
	{
		if (gameObject == null)
		{
			yield break;
		}

		while (gameObject.tag != "init")
		{
			yield return null;
		}
	}
}
