/*
 * Holds the separator placed between the quoted arguments handed to the launched executable.
 */
namespace UnzipWebappFile
{
    static class Defaults
    {
        public static string argumentSeperator = " ";
    }
}
