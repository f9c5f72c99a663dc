using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Management;
using System.Management.Instrumentation;

namespace setWOL_Win
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.Size = new System.Drawing.Size(300,300);
			this.Text = "Form1";
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static int Main() 
		{
			string sOutput;
			string[] NICs=null;

			NICs=getNICs();
			// Start the command that lists the wake-programmable devices
			Process process1 = new Process();		
			process1.StartInfo.FileName="powercfg.exe";
			process1.StartInfo.Arguments="/DEVICEQUERY wake_programmable";		
			process1.StartInfo.CreateNoWindow=true;
			process1.StartInfo.UseShellExecute=false;
			process1.StartInfo.RedirectStandardOutput=true;
			process1.StartInfo.WindowStyle=ProcessWindowStyle.Hidden;
	
			// Not waited on here, because its output must be drained before waiting.
			if (startProcess(process1,false)!=0)
				return 1;

			// Read all its output before waiting, or a full pipe blocks it for ever
			StringReader StandardOutput=new StringReader(process1.StandardOutput.ReadToEnd());
			process1.WaitForExit();
			if (process1.ExitCode!=0)
				return 1;
			
			while ((sOutput = StandardOutput.ReadLine()) != null) 
			{
				if (sOutput != "")
				{
					if (checkNIC(sOutput,NICs))
					{
						// We are interested in this NIC
						// Start the command that sets wake programmable
						Process process2 = new Process();		
						process2.StartInfo.FileName="powercfg.exe";
						// Quotes inside the device name are escaped so it reaches powercfg as one
						// argument.
						process2.StartInfo.Arguments="/DEVICEENABLEWAKE \"" + sOutput.Replace("\"", "\\\"") + "\"";
						process2.StartInfo.CreateNoWindow=true;
						process2.StartInfo.WindowStyle=ProcessWindowStyle.Hidden;

						// Any failing device stops the run with 1, leaving later devices
						// unchanged.
						if (startProcess(process2,true)!=0)
							return 1;
					}
				}
			}
			
			StandardOutput.Close();
			StandardOutput=null;

			return 0;
		}

		private static bool checkNIC(string NICToCheck,string[] NICs)
		{
			try
			{
				int index;
				int i=0;
				// The list ends at the first empty string. A null entry or running past the array
				// without one ends the search with false through the catch.
				while (NICs[i] != "")
				{
					// Case-insensitive substring test, so a device line matches if it contains any
					// adapter name.
					index=NICToCheck.ToUpper().IndexOf(NICs[i++].ToUpper());
					if (index>-1)
					{
						return true;
					}
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		private static string[] getNICs()
		{
			string[] NICs=null;
			int i=0;
		
			NICs=new string[100];
			// Terminator is set before the query so a failed WMI lookup leaves an empty list that
			// matches nothing.
			NICs[0]="";
			try
			{
				ManagementClass mc = new ManagementClass("Win32_NetworkAdapter");
				EnumerationOptions enm = new EnumerationOptions();
				// Also returns instances of classes derived from Win32_NetworkAdapter.
				enm.EnumerateDeep=true;
				ManagementObjectCollection moc = mc.GetInstances(enm);

				foreach (ManagementObject mo in moc)
				{
					NICs[i++]=(string)mo.Properties["Name"].Value;	
				}
				NICs[i]="";
				return NICs;
			}
			catch
			{
				return NICs;
			}
		}

		public static int startProcess(Process process,bool wait)
		{
			int maxIterations=0;
			int returnCode=0;
			try
			{
				if (process.Start())  // Start the process
				{   
					if (wait)
					{
						// Polls every 200 ms until the process exits.
						while (process.HasExited==false)
						{
							if (maxIterations<300)
							{
								Thread.Sleep(200); // Wait a little bit before checking again
								maxIterations++;
							}
						}
					}
					// The exit code is only read when waited for; otherwise a started process
					// gives 0.
					if (wait && process.ExitCode != 0)
						returnCode=process.ExitCode;     
					return returnCode;
				}
				return 1;
			}
			catch(System.Exception)
			{
				return 1;
			}
		}
	}
}
