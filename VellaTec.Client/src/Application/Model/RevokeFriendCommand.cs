/*
 * MediatR request that takes one integer relationship id, answered with a RevokeFriendResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class RevokeFriendCommand : IRequest<RevokeFriendResponse>
    {
        public RevokeFriendCommand(int relationshipId)
        {
            RelationshipId = relationshipId;
        }

        public int RelationshipId { get; }
    }
}
