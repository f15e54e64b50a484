/*
 * Registers the main menu's entry point in this scene's VContainer scope, one instance per scope.
 */
using VContainer;
using VContainer.Unity;

namespace CoreGame.Code.Configurations
{
    public class MainMenuContainer : SceneContainer
    {
        protected override void Configure(IContainerBuilder builder)
        {
            builder.Register<MainMenuEntryPoint>(Lifetime.Scoped);
        }
    }
}
