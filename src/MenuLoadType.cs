/// <summary>
/// Which menu and AR content is shown: the dinosaur cards or the hamsters.
/// </summary>
public enum MenuLoadType
{
    Dinosaurs,
    Hamsters
}
