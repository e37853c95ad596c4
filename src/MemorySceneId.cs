/// <summary>
/// Which memory sub-group a customer's memory shows.
/// </summary>
public enum MemorySceneId
{
    Home,
    Street,
    Forest
}
