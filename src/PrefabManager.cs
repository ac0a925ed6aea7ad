/*
 * In level scenes only, Start clones the assigned PrefabsLevel prefab and publishes the clone as
 * the static level that other code reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabManager : MonoBehaviour
{
	public PrefabsLevel prefabsLevel;
	
	public static List<AnimationClip> modifiedClips = new();
	
	public static PrefabsLevel level   { get; private set; }
	
	
	private void Start(){
        if(Loader.gameScene != GameScenes.level) return;

        if(prefabsLevel != null){
			level = Instantiate(prefabsLevel, new Vector3(), Quaternion.identity);
		}
	}
}
