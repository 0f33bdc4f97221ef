/// <summary>
/// Carries the dino, the scene load type, the menu type and the AR front-camera flag through the
/// load signals and commands.
/// </summary>
public class TransitionData
{
    public bool ARFrontFacingCamera;
    
    /// <summary>
    /// This constructor leaves MenuType at its enum default and ARFrontFacingCamera false.
    /// </summary>
    public TransitionData(Dino dino, SceneLoadType loadType)
    {
        Dino = dino;
        LoadType = loadType;
    }
    
    public TransitionData(MenuLoadType menuType, SceneLoadType loadType, bool arFrontFacingCamera)
    {
        // Dino is null here, so consumers that read Dino need one of the other constructors.
        Dino = null;
        MenuType = menuType;
        LoadType = loadType;
        ARFrontFacingCamera = arFrontFacingCamera;
    }

    public TransitionData(Dino dino, MenuLoadType menuType, SceneLoadType loadType, bool arFrontFacingCamera)
    {
        Dino = dino;
        MenuType = menuType;
        LoadType = loadType;
        ARFrontFacingCamera = arFrontFacingCamera;
    }

    public Dino Dino { get; private set; }
    public SceneLoadType LoadType { get; private set; }
    public MenuLoadType MenuType { get; private set; }
}
