/*
 * Sets up a unit NPC. Init runs once and fixes kind, type and rightward movement before the shared
 * NPC setup. AddStart then makes the unit movable and sets it walking.
 */
using UnityEngine;

public class Unit : Npc
{
	public void Init(int type)
	{
		if(init)
		{
			return;
		}
    unitController = this;
    objectKind = ObjectKinds.unit;
    objectType = type;
    // Units head right, which fixes the direction they advance.
    moveDirection = Vector2.right;

    NpcInit(); 
    InitComplete();
	}


	public void AddStart()
	{
		movable = true;
		NewActionState(ActionStates.walk);
	}
}
