/*
 * MediatR request for one way's WayDetails by WayID. PartitionId is optional and stays null when
 * it is not passed.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class GetWayCommand : IRequest<WayDetails>
    {
        public GetWayCommand(int wayID, int? partitionId = null)
        {
            WayID = wayID;
            PartitionId = partitionId;
        }

        public int WayID { get; }
        public int? PartitionId { get; }
    }
}
