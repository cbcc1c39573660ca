/*
 * Reads the reply to setting the location mode from a parser handle, with field 1 as the result
 * code and field 2 as the message, then logs both and queues itself for handlers.
 */
namespace YunvaIM
{
	public class ImLBSSetLocatingTypeResp : YunvaMsgBase
	{
		public int Result;
		public string Message;

		public ImLBSSetLocatingTypeResp(object Parser)
		{
			uint parser = (uint) Parser;
			this.Result = YunVaImInterface.parser_get_integer(parser, 1L, 0L);
			this.Message = YunVaImInterface.IntPtrToString(YunVaImInterface.parser_get_string(parser, 2L, 0L), false);
			YunvaLogPrint.YvDebugLog("ImLBSSetLocatingTypeResp", string.Format("result:{0},msg:{1}", this.Result, this.Message));
			YunVaImInterface.eventQueue.Enqueue(new InvokeEventClass(ProtocolEnum.IM_LBS_SET_LOCATING_TYPE_RESP, this));
		}
	}
}
