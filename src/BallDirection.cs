/// <summary>
/// The direction a stone is sent after a wall hit; the values index BallState_valdero.arBounceEffects.
/// </summary>
public enum BallDirection
{
	Left,
	Right,
	Up,
	Down,
}
