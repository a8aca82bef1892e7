/*
 * Friends list result whose Friends list is created empty in the constructor rather than left
 * null.
 */
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public class ListFriendsResponse : ResponseBase
    {
        public ListFriendsResponse()
        {
            Friends = new List<Friend>();
        }

        public List<Friend> Friends { get; set; }
    }
}
