/*
 * Requests deletion of one way occurrence by its id, answered with DeleteOccurenceResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class DeleteOccurrenceCommand : IRequest<DeleteOccurenceResponse>
    {
        public DeleteOccurrenceCommand(int occurrenceID)
        {
            OccurrenceID = occurrenceID;
        }

        public int OccurrenceID { get; }
    }
}
