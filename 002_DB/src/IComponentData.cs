/// <summary>
/// The data a ComponentRenderBase shows; each component has its own data class implementing it.
/// </summary>
public interface IComponentData
{
}
