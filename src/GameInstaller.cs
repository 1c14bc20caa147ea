/*
 * Binds one LevelManager (also under its interfaces) and one SQLHandler made by the container,
 * plus the GameSceneManager and ADManager found on objects in the scene hierarchy.
 */
using Zenject;

public class GameInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<LevelManager>().AsSingle();
        Container.Bind<SQLHandler>().AsSingle();
        Container.Bind<GameSceneManager>().FromComponentInHierarchy().AsSingle();
        Container.Bind<ADManager>().FromComponentInHierarchy().AsSingle();
    }
}
