namespace LilyPad {
    public class intholder {
    }
}
