/// <summary>
/// Values logged with analytics events.
/// </summary>
public static class IsCondition
{
	public const int cond_Shopping = 1;
}
