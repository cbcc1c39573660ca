/*
 * Holds one language entry as a pair of code and name.
 */
namespace YunvaIM
{
    public class xLanguage
    {
		public string lang_code;//语言代码

		public string lang_name;//语言名称
    }
}
