/*
 * Registers the level's entry point in this scene's VContainer scope, one instance per scope.
 */
using VContainer;
using VContainer.Unity;

namespace CoreGame.Code.Configurations
{
    public class LevelContainer : SceneContainer
    {
        protected override void Configure(IContainerBuilder builder)
        {
            builder.Register<LevelEntryPoint>(Lifetime.Scoped);
        }
    }
}
