namespace CustomUtils
{
	/// <summary>
	/// PlayerPrefs with bools, stored as 1 or 0; Flush saves.
	/// </summary>
	public static class PlayerPrefs
	{
		public static bool GetBool(string key)
		{
			return AppDataMng.GetBool(key);
		}

		public static void SetBool(string key, bool value)
		{
			AppDataMng.SetBool(key, value);
		}

		public static void SetInt(string key, int value)
		{
			AppDataMng.SetInt(key, value);
		}

		public static void Flush()
		{
			AppDataMng.Flush();
		}
	}
}
