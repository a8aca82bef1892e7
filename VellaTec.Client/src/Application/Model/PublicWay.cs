/*
 * A way identified by way and partition ids, with its encoded path.
 */
namespace VellaTec.Client.Application.Model
{
    public class PublicWay
    {
        public int WayID { get; set; }
        public int PartitionID { get; set; }
        public string EncodedPoints { get; set; }
    }
}
