/*
 * Way-creation result that adds the new WayID to the inherited success flag and error code.
 */
namespace VellaTec.Client.Application.Model
{
    public class CreateWayResponse : ResponseBase
    {
        public int WayID { get; set; }
    }
}
