/*
 * Holds inspector-assigned animation clips and has no behaviour of its own.
 */
using UnityEngine;

public class AnimationList : MonoBehaviour {

	public AnimationClip[] animationClips;

}
