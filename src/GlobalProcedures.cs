/*
 * Defines a serializable two-sprite-renderer pair and a no-argument callback type.
 */
using UnityEngine;

[System.Serializable]
public struct spritePair {
	public SpriteRenderer sprite1;
	public SpriteRenderer sprite2;
}

public delegate void Procedure();
