/*
 * An empty contract under IService that every Meltevel service interface shown extends.
 */
namespace VellaTec.Client.Services
{
    public interface IMeltevelApiService : IService
    {
    }
}
