/*
 * Main menu entry point that adds nothing to the base scene behavior.
 */
namespace CoreGame.Code.Configurations
{
    public class MainMenuEntryPoint : SceneEntryPoint
    {
    }
}
