/*
 * A gameplay scene container whose Configure adds no registrations to the builder.
 */
using CoreGame.Code.Configurations;
using VContainer;

namespace DI
{
    public class GameplayContainer : SceneContainer
    {
        protected override void Configure(IContainerBuilder builder)
        {

        }
    }
}
