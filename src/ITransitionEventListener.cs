/// <summary>
/// Notified by SafariCrossSceneTransition at the start and end of its fade in (covering the
/// screen) and its fade out (revealing the next scene).
/// </summary>
public interface ITransitionEventListener
{
    void StartFadeIn();
    void EndFadeIn();
    void StartFadeOut();
    void EndFadeOut();
}
