/*
 * Holds scene names as constants so loading code uses no literal strings. SceneManager can load a
 * scene by name only if the value matches a scene name in the build settings.
 */
namespace Scenes
{
    public static class Scenes
    {
        public const string BOOTSTRAP = "Bootstrap";
        public const string EMPTY = "Empty";
        public const string LOADING = "Loading";
        public const string GAMEPLAY = "Gameplay";
        public const string MAIN_MENU = "MainMenu";
        /// <summary>
        /// Level names have a space before the number, as in "Level 3".
        /// </summary>
        public const string LEVEL_1 = "Level 1";
        public const string LEVEL_2 = "Level 2";
        public const string LEVEL_3 = "Level 3";
        public const string LEVEL_4 = "Level 4";
        public const string LEVEL_5 = "Level 5";
        public const string LEVEL_6 = "Level 6";
        public const string LEVEL_7 = "Level 7";
        public const string LEVEL_8 = "Level 8";
        public const string LEVEL_9 = "Level 9";
        public const string LEVEL_10 = "Level 10";
    }
}
