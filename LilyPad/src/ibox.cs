/*
 * Holds one int in a reference-type wrapper, also exposed through Num.
 */
namespace LilyPad {
    public class ibox{
        public int num;
        public ibox(int num){
            this.num = num;
        }

        public int Num {
            get { return num; }
            set { num = value; }
        }
    }
}
