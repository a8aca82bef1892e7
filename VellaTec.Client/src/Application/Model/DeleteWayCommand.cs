/*
 * Requests deletion of one way by id, answered with DeleteWayReponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class DeleteWayCommand : IRequest<DeleteWayReponse>
    {
        public DeleteWayCommand(int wayID)
        {
            WayID = wayID;
        }

        public int WayID { get; }
    }
}
