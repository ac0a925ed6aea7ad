/// <summary>
/// Lists the action states an NPC can enter; Unit.AddStart switches to walk.
/// </summary>
public enum ActionStates {still, idle, walk, dead, cheer, runAway, playerwalk}
