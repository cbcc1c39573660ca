/*
 * Holds a generic one-argument callback delegate and option enums for voice messages: how speech
 * is sent, which language is recognised, and which script the output uses.
 */
using PlatformSupport.Collections.Specialized;

namespace YunvaIM
{
    public delegate void Callback<T>(T arg1);

    public enum yvspeech
    {
        speech_file, //仅文件
        speech_file_and_url, //文件+URL(如果url转语音失败，自动转文件语音)
        speech_url, //仅URL--普通话(如果url转语音失败，自动转文件语音)
        speech_live, //直接转文字，及文字输入法--普通话(仅发送文字)
        
    }

    public enum Yvimspeech_language
    {
        /// <summary>
        /// Numbering starts at 1, so a default value of 0 matches no member here.
        /// </summary>
        im_speech_zn=1,//简体中文
        im_speech_ct,//繁体中文
        im_speech_en,//英文
    }

    public enum yvimspeech_outlanguage
    {
        im_speechout_simplified=0,//输出简体
        im_speechout_traditional=1,//输出繁体
    }
}
