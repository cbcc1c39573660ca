/*
 * Reads a clip's playback-progress notice from a parser handle, with field 1 as the percent and
 * field 2 as extra text, then queues itself for handlers and logs both.
 */
namespace YunvaIM
{
    public class ImPlayPercentNotify : YunvaMsgBase
    {
        public int percent;
        public string ext;

        public ImPlayPercentNotify(object Parser)
        {
            // Unboxing throws InvalidCastException unless Parser holds a boxed uint.
            uint parser = (uint) Parser;
            this.percent = YunVaImInterface.parser_get_integer(parser, 1L, 0L);
            this.ext = YunVaImInterface.IntPtrToString(YunVaImInterface.parser_get_string(parser, 2L, 0L));
            YunVaImInterface.eventQueue.Enqueue(new InvokeEventClass(ProtocolEnum.IM_RECORD_PLAY_PERCENT_NOTIFY, this));
            YunvaLogPrint.YvDebugLog("ImPlayPercentNotify", string.Format("percent:{0},ext:{1}", this.percent, this.ext));
        }
    }
}
