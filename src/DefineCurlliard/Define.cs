/*
 * Gathers static state shared across scenes (current scene, coin count, language) with the in-app
 * purchase callback signatures and two enums.
 */
namespace DefineCurlliard
{
    public static class Define
    {
        public static SceneState m_stateScene;

        public static int m_coins;

        /// <summary>
        /// default(Langauge) is KOREA, the first member.
        /// </summary>
        public static Langauge m_language = default(Langauge);

        public delegate void CallbackFailedInApp();

        public delegate void CallbackSuccessInApp(int id);
    }

    public enum Langauge
    {
        KOREA,
        ENGLISH,
    }

    public enum SceneState
    {
        Starter,
        Main,
    }
}
