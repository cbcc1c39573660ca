/*
 * Holds one notice's title and content, filled from a notice element's attributes when the server
 * list is parsed.
 */
namespace Game.Data
{
    public class NoticeData
    {
        public string Content;
        public string Title;
    }
}
