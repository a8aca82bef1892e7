/*
 * Message payload holding a title string and a text string for each of the suffixes Fr, En, De and
 * Es; nothing in this class chooses between them.
 */
namespace VellaTec.Client.Application.Model
{
    public class GolbalMessageNotification
    {
        public string TitleFr { get; set; }
        public string TitleEn { get; set; }
        public string TitleDe { get; set; }
        public string TileEs { get; set; }
        public string TextFr { get; set; }
        public string TextEn { get; set; }
        public string TextDe { get; set; }
        public string TextEs { get; set; }
    }
}
