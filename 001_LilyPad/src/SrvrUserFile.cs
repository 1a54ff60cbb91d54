namespace LilyPad {
    // File-server mode of SrvrUser.
    public partial class SrvrUser {
        void runfile() {
        }
    }
}
