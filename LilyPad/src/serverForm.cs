namespace LilyPad {
    public class serverForm {
    }
}
