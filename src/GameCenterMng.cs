/// <summary>
/// Declares a singleton MonoBehaviour that adds no members of its own.
/// </summary>
public class GameCenterMng : SingletonMonoBehaviour<GameCenterMng>
{
}
