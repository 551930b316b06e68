/// <summary>
/// The garage's screens; CameraManager gives each its camera post.
/// </summary>
public enum State
{
	main,
	customize,
	weapon,
	paint,
	credits,
	wheels,
	highScore,
}

/// <summary>
/// The road's themes; each has its own pool of level parts and its own music.
/// </summary>
public enum LevelPartTipe
{
	highway,
	tunnel,
	sewer,
}

/// <summary>
/// The local axis that a Tire spins about.
/// </summary>
public enum TireDirection
{
	x,
	y,
	z,
}

/// <summary>
/// What an Obstacle does when it is hit.
/// </summary>
public enum hitAction
{
	deactivate,
	spawnParticles,
	spin,
	thrown,
}
