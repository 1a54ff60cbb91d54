/*
 * Returns the first room in the list whose name equals roomname exactly and case-sensitively, or
 * null when no room matches.
 */
namespace LilyPad {
    using System.Collections.Generic;


    public class chanexists {
        public static roomInfo check(List<roomInfo> inputchans, string roomname)
        {
            foreach (roomInfo aroom in inputchans) {
                if (aroom.roomname == roomname)
                    return aroom;
            }
            return null;
        }
    }
}
