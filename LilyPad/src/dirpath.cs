namespace LilyPad {
    public class dirpath {
    }
}
