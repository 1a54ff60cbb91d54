/*
 * Fills a soundfile directory node depth-first. Each subdirectory node is populated fully before
 * it is added, and files follow, all as children of indir.
 */
using System.IO;

namespace LilyPad
{
	public class soundlist
	{
		public static void dolist(soundfile indir)
		{
			// An IO or access error stops the listing of that directory only and keeps the
			// children already added; a child's error is caught inside its own call.
			try {
				DirectoryInfo info = new DirectoryInfo(indir.path);
				DirectoryInfo[] dirs = info.GetDirectories("*.*");
				foreach(DirectoryInfo dir in dirs) {
					soundfile child1 = new soundfile(0,indir.path +  "\\" + dir.Name, dir.Name);
					dolist (child1);
					indir.children.Add(child1);
				}
				FileInfo[] files = info.GetFiles("*.*");
				foreach(FileInfo file in files) {
					indir.children.Add(new soundfile(1,indir.path +  "\\" + file.Name, file.Name));
				}
			} catch (IOException) {

			} catch (System.UnauthorizedAccessException) {

			}
		}
	}
}
