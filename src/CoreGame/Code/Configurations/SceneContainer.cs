/*
 * Shared VContainer lifetime scope base for the per-scene containers, with no registrations.
 */
using VContainer;
using VContainer.Unity;

namespace CoreGame.Code.Configurations
{
    public class SceneContainer : LifetimeScope
    {
    }
}
