/*
 * Requests one occurrence's details by occurrence id and partition id; both are fixed at
 * construction.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class GetOccurrenceCommand : IRequest<WayOccurrenceDetails>
    {
        public GetOccurrenceCommand(int id, int partitionID)
        {
            OccurrenceID = id;
            PartitionID = partitionID;
        }

        public int OccurrenceID { get; }
        public int PartitionID { get; }
    }
}
