/*
 * MediatR request that shares a way with the listed relationship ids. It is answered with the same
 * UpdateWayResponse that UpdateWayCommand returns, and the list is held by reference.
 */
using MediatR;
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public class ShareWayCommand : IRequest<UpdateWayResponse>
    {
        public ShareWayCommand(int wayID, List<int> memberRelationshipIds)
        {
            WayID = wayID;
            MemberRelationshipIds = memberRelationshipIds;
        }

        public int WayID { get; }
        public List<int> MemberRelationshipIds { get; }
    }
}
