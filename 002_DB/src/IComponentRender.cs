/// <summary>
/// A component that shows an IComponentData (see ComponentRenderBase).
/// </summary>
public interface IComponentRender
{
}
