/// <summary>
/// Kind of IPathTargetProvider a MoveToTarget follows; unknown when it has none.
/// </summary>
public enum PathTargetProviderType
{
    navMesh,
    spline,
    unknown
}
