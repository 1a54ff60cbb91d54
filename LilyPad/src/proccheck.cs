/*
 * Counts running processes that share this process's name, itself included, so a result above 1
 * means another process with that name is running.
 */
using System.Diagnostics;

using System.Windows;

namespace LilyPad {
	public class proccheck
	{
		public int IsApplicationAlreadyRunning()
		{
			string procName = Process.GetCurrentProcess().ProcessName;
			Process[] myProcesses = Process.GetProcessesByName(procName);
            return myProcesses.Length;			
		}
	}
}
