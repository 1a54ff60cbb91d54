/*
 * Holds one boolean inside a reference-type wrapper.
 */
namespace LilyPad {
    public class bbox{
        public bool ab;
        public bbox(bool ab){
            this.ab = ab;
        }
    }
}
