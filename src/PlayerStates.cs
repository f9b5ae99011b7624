/// <summary>
/// Enumerations for a player's ground, air and attack states and the three jump directions.
/// </summary>
public enum PlayerGroundStates
{
	idle,
	dash,
	airborn,
	attacking,
	hurt
}

public enum PlayerAirStates
{
	canJump,
	noJump,
	attacking,
	hurt
}

public enum PlayerAttackStates
{
	dashAttack,
	shoryuken,
	hadouken,
	basicAttack
}

public enum JumpKind
{
	neutral,
	left,
	right
}
