/*
 * An inspector-filled catalogue of audio, with music entries and sound-effect collections grouped
 * by unit, tower, enemy, enemy category, map, skill, effect and general audio type. Each
 * SfxCollection subclass maps its own enum field onto the shared int type property, so code can
 * look up any collection by an integer key whatever its enum. Collections also carry per-instance
 * runtime state, the last play time and recently played clip indices, for whatever code plays
 * them; this class itself plays nothing.
 */
using System.Collections.Generic;
using UnityEngine;


public class AudioLibrary : MonoBehaviour {
	
	public MusicCollection[] musicCollection;
	public AmbientCollection[] ambientCollections;
	public UnitCollection[] unitAttackCollections;
	public UnitCollection[] unitDamageCollections;
	public UnitCollection[] unitDeathCollections;
	public UnitCollection[] unitWalkCollections;
	public TowerCollection[] towerAttackCollections;
	public TowerCollection[] towerDamageCollections;
	public TowerCollection[] towerDeathCollections;
	public EnemyCollection[] enemyAttackCollections;
	public EnemyCollection[] enemyDamageCollections;
	public EnemyCollection[] enemyDeathCollections;
	public EnemyCollection[] enemyWalkCollections;
	public EnemyCategoryCollection[] enemyCategoryAttackCollections;
	public EnemyCategoryCollection[] enemyCategoryDamageCollections;
	public EnemyCategoryCollection[] enemyCategoryDeathCollections;
	public EnemyCategoryCollection[] enemyCategoryWalkCollections;
	public NpcDefaultCollection[] npcDefaultCollections;
	public SkillCollection[] skillCollections;
	public EffectCollection[] damageEffectCollections;
	public GeneralCollection[] generalCollections;


	/// <summary>
	/// Serializable lets Unity show and store these nested instances inside the public arrays
	/// above.
	/// </summary>
	[System.Serializable]
	public class MusicCollection {
		
		public AudioClip audioFile;

		/// <summary>
		/// The inspector slider keeps AdjustVolume between -1 and 0.
		/// </summary>
		[Range (-1f, 0f)]
		public float AdjustVolume;

		/// <summary>
		/// codeDefault, always and never are the choices for both fadeIn and fadeOut.
		/// </summary>
		public enum FadeOptions {
			codeDefault, always, never
		}

		/// <summary>
		/// As an auto-property without SerializeField it is not saved by Unity, so it only holds a
		/// value assigned at runtime.
		/// </summary>
		public AudioSource audioSource { get; set; }

		public MusicTypes musicType;
		public FadeOptions fadeIn;
		public FadeOptions fadeOut;

	}


	[System.Serializable]
	public abstract class SfxCollection {

		/// <summary>
		/// Subclasses back this with their enum field; the setter casts any int into that enum,
		/// including values the enum does not define.
		/// </summary>
		public abstract int type { get; set; }
		public SoundClip[] soundClips;
		/// <summary>
		/// Unity does not serialize internal fields, so lastPlayTime and recentlyPlayed are
		/// runtime-only and start empty in each instance.
		/// </summary>
		internal float lastPlayTime;
		public bool force;

		// list of the sounds played last - avoid repetitions
		internal List<int> recentlyPlayed = new List<int> ();

	}

	[System.Serializable]
	public class AmbientCollection : SfxCollection {
		
		public MapTypes mapType;

		/// <summary>
		/// Example: setting type to 3 stores (MapTypes)3 in mapType, and reading it back returns 3.
		/// </summary>
		public override int type {
			get { return (int)mapType; }
			set { mapType = (MapTypes)value; }
		}

	}


	[System.Serializable]
	public class UnitCollection : SfxCollection {

		public UnitTypes unitType;

		public override int type {
			get { return (int)unitType; }
			set { unitType = (UnitTypes)value; }
		}

	}


	[System.Serializable]
	public class TowerCollection : SfxCollection {

		public TowerTypes towerType;

		public override int type {
			get { return (int)towerType; }
			set { towerType = (TowerTypes)value; }
		}

	}


	[System.Serializable]
	public class EnemyCollection : SfxCollection {

		public EnemyTypes enemyType;

		public override int type {
			get { return (int)enemyType; }
			set { enemyType = (EnemyTypes)value; }
		}

	}

	[System.Serializable]
	public class EnemyCategoryCollection : SfxCollection {

		public EnemyCategories enemyCategory;

		public override int type {
			get { return (int)enemyCategory; }
			set { enemyCategory = (EnemyCategories)value; }
		}

	}

	[System.Serializable]
	public class NpcDefaultCollection : SfxCollection {

		public NpcDefaultAudioTypes npcDefaultAudioType;

		public override int type {
			get { return (int)npcDefaultAudioType; }
			set { npcDefaultAudioType = (NpcDefaultAudioTypes)value; }
		}

	}

	[System.Serializable]
	public class SkillCollection : SfxCollection {

		public SkillTypes skillType;

		public override int type {
			get { return (int)skillType; }
			set { skillType = (SkillTypes)value; }
		}

	}


	[System.Serializable]
	public class EffectCollection : SfxCollection {

		public EffectTypes effectType;

		public override int type {
			get { return (int)effectType; }
			set { effectType = (EffectTypes)value; }
		}

	}


	[System.Serializable]
	public class RangedCollection : SfxCollection {

		public ProjectileTypes projectileType;

		public override int type {
			get { return (int)projectileType; }
			set { projectileType = (ProjectileTypes)value; }
		}

	}


	[System.Serializable]
	public class GeneralCollection : SfxCollection {

		public AudioTypes audioType;

		public override int type {
			get { return (int)audioType; }
			set { audioType = (AudioTypes)value; }
		}

	}

	/// <summary>
	/// Pairs one clip with its own volume adjustment inside a collection's soundClips array.
	/// </summary>
	[System.Serializable]
	public class SoundClip {
	
		public AudioClip audioFile;

		[Range (-1f, 0f)]
		public float AdjustVolume;

	}

}
