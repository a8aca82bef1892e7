/*
 * MediatR request to unfollow a way by WayID, answered with UnfollowWayResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class UnfollowWayCommand : IRequest<UnfollowWayResponse>
    {
        public UnfollowWayCommand(int wayID)
        {
            WayID = wayID;
        }

        public int WayID { get; }
    }
}
