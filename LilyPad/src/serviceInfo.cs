namespace LilyPad {
    public class serviceInfo {
    }
}
