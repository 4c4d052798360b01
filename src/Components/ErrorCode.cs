/*
 * Integer result codes: zero means no error, and each other value marks a specific conversion
 * failure.
 */
namespace SWV_Converter.Components
{
    public static class ErrorCode
    {
        public static int NoError = 0; // 正常无异常
        public static int FindTpsWithoutNames = 12001; // PLC工程存在TestPointedSignal找不到名称
        public static int canNotFindAllFiles = 11001; // SWV工程缺少.tp文件
    }
}
