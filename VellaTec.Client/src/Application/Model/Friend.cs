/*
 * A friend entry: its RelationshipID and the friend's Username.
 */
namespace VellaTec.Client.Application.Model
{
    public class Friend
    {
        public int RelationshipID { get; set; }
        public string Username { get; set; }
    }
}
