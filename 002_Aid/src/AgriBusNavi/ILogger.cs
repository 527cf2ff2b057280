/*
 * A logging contract that takes a tag and a content string per call.
 */
namespace Aid.AgriBusNavi
{
    public interface ILogger
    {
        void RecordLog(string tag, string content);
    }
}
