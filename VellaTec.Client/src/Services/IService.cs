namespace VellaTec.Client.Services
{
    /// <summary>
    /// Marker: every implementation is registered in the container as a singleton.
    /// </summary>
    public interface IService
    {
    }
}
