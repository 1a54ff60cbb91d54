namespace LilyPad {
    using System;
    using System.Collections.Generic;
    using System.IO;

    // Name search under a real folder, and the mapping between virtual paths ("/virt/sub") and real ones
    // through an account's shares. Search Local and the file server's remote search both use it.
    public class dirsearch2 {
        // Adds every folder (type 2) and file (type 3) under folder whose name holds query (any case): path is
        // the virtual folder holding it ("" when no share holds it), subdir its real path. The folder's own
        // entries are at curdepth; the search goes down while curdepth + 1 < depth, and depth 0 has no limit.
        public static void dosearch(string query, string folder, int depth, int curdepth, dirmaps shares, fileinfos1 results) {
            query = query.ToLower();
            string vfolder = virtpath(folder, shares);
            try {
                DirectoryInfo di = new DirectoryInfo(folder);
                foreach (DirectoryInfo sub in di.GetDirectories()) {
                    if (sub.Name.ToLower().Contains(query))
                        results.Add(new fileinfo(sub.Name, vfolder, 0, (int)FileType.Directory, sub.FullName));
                    if (depth == 0 || curdepth + 1 < depth)
                        dosearch(query, sub.FullName, depth, curdepth + 1, shares, results);
                }
                foreach (FileInfo fi in di.GetFiles()) {
                    if (fi.Name.ToLower().Contains(query))
                        results.Add(new fileinfo(fi.Name, vfolder, fi.Length, (int)FileType.File, fi.FullName));
                }
            } catch (UnauthorizedAccessException) {
            } catch (IOException) {
            }
        }

        // The real path of vpath inside the first share named by its first segment whose sid has bit (1 download,
        // 2 upload, 4 list); null when none fits, a segment is "..", or the result leaves the share.
        public static string realpath(string vpath, dirmaps shares, int bit) {
            List<string> segs = new List<string>(vpath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
            if (segs.Count == 0 || segs.Contains(".."))
                return null;
            foreach (DirMap dm in shares) {
                if ((dm.sid & bit) == 0 || !string.Equals(dm.virt.Trim('/'), segs[0], StringComparison.OrdinalIgnoreCase))
                    continue;
                try {
                    string root = Path.GetFullPath(dm.real);
                    string full = Path.GetFullPath(Path.Combine(root, string.Join(Path.DirectorySeparatorChar.ToString(), segs.GetRange(1, segs.Count - 1).ToArray())));
                    if (inside(root, full))
                        return full;
                } catch (Exception) {
                }
            }
            return null;
        }

        // The virtual path ("/virt/sub") of a real folder through the first share holding it; "" when none does.
        public static string virtpath(string realfolder, dirmaps shares) {
            foreach (DirMap dm in shares) {
                try {
                    string root = Path.GetFullPath(dm.real).TrimEnd(Path.DirectorySeparatorChar);
                    string full = Path.GetFullPath(realfolder);
                    if (inside(root, full))
                        return ("/" + dm.virt.Trim('/') + full.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/')).TrimEnd('/');
                } catch (Exception) {
                }
            }
            return "";
        }

        static bool inside(string root, string full) {
            root = root.TrimEnd(Path.DirectorySeparatorChar);
            return string.Equals(full.TrimEnd(Path.DirectorySeparatorChar), root, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
    }
}
