/*
 * Finds which installed serial ports can be opened right now and returns their names sorted by
 * port number. Each public method reads the installed names, queues one thread-pool test per port,
 * then blocks until every test has signalled its event. The three static arrays are shared by the
 * caller and the pool workers, and are indexed by each port's position in the installed list. The
 * two overloads differ only in that one can skip testing a port the caller names.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO.Ports;
using System.Threading;

namespace JaldaTix
{
	public class SerialPorts
	{
		/// <summary>
		/// Names as returned by the platform; the other two arrays line up with it by index.
		/// </summary>
		private static string[] InstalledPorts;
		/// <summary>
		/// Written by TestPort for its own index only, so workers never touch the same slot.
		/// </summary>
		private static bool[] AvailablePorts;
		/// <summary>
		/// One event per port, set by the worker when its test ends, whether the test passed or
		/// failed.
		/// </summary>
		private static ManualResetEvent[] ResetEvents;

		public static string[] GetAvailablePorts()
		{
			InstalledPorts = SerialPort.GetPortNames();
			AvailablePorts = new bool[InstalledPorts.Length];
			ResetEvents = new ManualResetEvent[InstalledPorts.Length];

			for (int i = 0; i < InstalledPorts.Length; i++)
			{
				// Each event starts unsignalled so the wait below blocks until that port's worker
				// finishes; the index is passed as the work item's state.
				ResetEvents[i] = new ManualResetEvent(false);
				ThreadPool.QueueUserWorkItem(new WaitCallback(TestPort), i);
			}

			//wait until everything's checked
			foreach (ManualResetEvent REvent in ResetEvents)
				REvent.WaitOne();
			// Closing only after every wait has returned keeps a worker from calling Set on a
			// closed event.
			foreach (ManualResetEvent REvent in ResetEvents)
				REvent.Close();

			//count the number available
			int AvailableCount =0;
			foreach (bool avail in AvailablePorts)
				if (avail)
					AvailableCount++;

			//create the list
			List<string> InstalledPortList = new List<string>();
			for (int i = 0; i < InstalledPorts.Length; i++)
				if (AvailablePorts[i])
					InstalledPortList.Add(InstalledPorts[i]);

			//create the array
			string[] available = new string[AvailableCount];

			//sort the list
			PortComparer comparer = new PortComparer();
			// The list already holds exactly AvailableCount names, so CopyTo fills the array with
			// no gaps.
			InstalledPortList.Sort(comparer);
			InstalledPortList.CopyTo(available);
			
			return available;
		}

		/// <summary>
		/// CurrentPort is counted as available without an open attempt, so it is listed even while
		/// it is held open.
		/// </summary>
		public static string[] GetAvailablePorts(string CurrentPort)
		{

			//get the list of serial ports first
			InstalledPorts = SerialPort.GetPortNames();


			AvailablePorts = new bool[InstalledPorts.Length];
			ResetEvents = new ManualResetEvent[InstalledPorts.Length];

			for (int i = 0; i < InstalledPorts.Length; i++)
			{
				//skip this 
				if (InstalledPorts[i] == CurrentPort)
				{
					AvailablePorts[i] = true;
					// Starts signalled because no worker is queued for this port, so the wait does
					// not block on it.
					ResetEvents[i] = new ManualResetEvent(true);                    
				}
				else
				{
					ResetEvents[i] = new ManualResetEvent(false);
					ThreadPool.QueueUserWorkItem(new WaitCallback(TestPort), i);
				}
			}

			//wait until everything's checked
			foreach (ManualResetEvent REvent in ResetEvents)
				REvent.WaitOne();
			foreach (ManualResetEvent REvent in ResetEvents)
				REvent.Close();

			//count the number available
			int AvailableCount =0;
			foreach (bool avail in AvailablePorts)
				if (avail)
					AvailableCount++;

			//create the list
			List<string> InstalledPortList = new List<string>();
			for(int i =0;i<InstalledPorts.Length;i++)
				if (AvailablePorts[i])
					InstalledPortList.Add(InstalledPorts[i]);

			//create the array
			string[] available = new string[AvailableCount];

			//sort the list
			PortComparer comparer = new PortComparer();
			InstalledPortList.Sort(comparer);
			InstalledPortList.CopyTo(available);
						
			return available;
		}

		/// <summary>
		/// A port counts as available only if Open and Close both succeed; any exception marks it
		/// unavailable.
		/// </summary>
		private static void TestPort(object o)
		{
			int n = (int)o;

			SerialPort TestPort = new SerialPort();
			try
			{

				TestPort = new SerialPort(InstalledPorts[n]);

				TestPort.Open();
				Thread.Sleep(0);
				TestPort.Close();
				AvailablePorts[n] = true;

			}
			catch (Exception)
			{
				AvailablePorts[n] = false;
			}
			finally
			{
				TestPort.Dispose();
				// Signalled in finally so the waiting caller is released even when opening the
				// port throws.
				ResetEvents[n].Set();
			}

		}

		//comparer for sorting COM ports
		class PortComparer : IComparer<string>
		{
			/// <summary>
			/// Strips every "COM" and sorts numeric remainders by value, ahead of all other names,
			/// which sort ordinally. For example, COM10, COM2 and LPT1 give 10, 2 and LPT1, so the
			/// order is COM2, COM10, LPT1.
			/// </summary>
			public int Compare(string x, string y)
			{
				//remove the COM part
				string x1 = x.Replace("COM", "");
				string y1 = y.Replace("COM", "");

				//now, where numeric values; other names follow the numbered ones, by name
				int n1, n2;
				bool xNumber = int.TryParse(x1, out n1), yNumber = int.TryParse(y1, out n2);
				// Exactly one name is numeric, and it goes first.
				if (xNumber != yNumber)
					return xNumber ? -1 : 1;
				if (!xNumber)
					return String.CompareOrdinal(x, y);

				//compare the numbers
				return n1.CompareTo(n2);
			}
		}

	}
}
