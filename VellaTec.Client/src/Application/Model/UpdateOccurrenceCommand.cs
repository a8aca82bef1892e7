/*
 * MediatR request that moves one occurrence, given by integer id, to a date given as a long,
 * answered with UpdateOccurrenceResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class UpdateOccurrenceCommand : IRequest<UpdateOccurrenceResponse>
    {
        public UpdateOccurrenceCommand(int occurrenceID, long occurrenceDate)
        {
            OccurrenceID = occurrenceID;
            OccurrenceDate = occurrenceDate;
        }

        public int OccurrenceID { get; }
        public long OccurrenceDate { get; }
    }
}
