/*
 * Splits a 32-bit value into its low and high 16-bit halves, which is how click coordinates arrive
 * packed in header messages.
 */
namespace ListViewEx
{
    // 类型扩展类
    public static class ExtensionMethods
    {
        // 取低位字
        public static int LowWord(int number)
        {
            return number & 0xFFFF;
        }

        // 取高位字
        public static int HighWord(int number)
        {
            return (number >> 16) & 0xFFFF;
        }
    }
}
