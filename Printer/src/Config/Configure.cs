/*
 * Public static settings; none is const or readonly, so any code can reassign them while the
 * program runs.
 */
namespace Printer.Config
{
    public static class Configure
    {
        public static string DEFAULTPRINTPORT = "9981";
        public static string DEFAULTBILLPRINTER = "02";
        public static int HANDSETDESKPAGESIZE = 100006;
        public static int ClassModeIdMenu = 1;
        public static int ClassModeAlcohol = 6;
        public static int BaseGrade = 80;
    }
}
