namespace LilyPad {
    public class dirsearch2 {
        public static void dosearch(string query, string folder, int depth, int curdepth, dirmaps shares, fileinfos1 results) {
        }
    }
}
