/*
 * Runs setWOL.exe under mono, with the stubs directory first on PATH and a device table file named
 * by STUB_DEVICES, then checks its exit code and how the table was rewritten. A separate test
 * calls Form1.startProcess directly and expects a child's exit code back, or 1 when the program
 * cannot start.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace setWOL_Win.Tests
{
	public class Form1Tests
	{
		// Runs the built setWOL.exe with the stand-ins of stubs/ and the device table at devices
		private static int runSetWOL(string devices)
		{
			string bin=AppDomain.CurrentDomain.BaseDirectory;
			Process process=new Process();
			process.StartInfo.FileName="mono";
			process.StartInfo.Arguments="\"" + Path.Combine(bin, "setWOL.exe") + "\"";
			process.StartInfo.UseShellExecute=false;
			// The path climbs five levels from the test output directory, and ':' is the Unix PATH
			// separator.
			process.StartInfo.EnvironmentVariables["PATH"]=Path.GetFullPath(Path.Combine(bin, "../../../../../stubs")) + ":" + Environment.GetEnvironmentVariable("PATH");
			process.StartInfo.EnvironmentVariables["STUB_DEVICES"]=devices;
			process.Start();
			if (!process.WaitForExit(60000))
				process.Kill(); // hung
			// After a kill this second wait lets ExitCode be read, which throws while the process
			// is still running.
			process.WaitForExit();
			return process.ExitCode;
		}

		[Fact]
		public void ArmsTheProgrammableNetworkAdapters()
		{
			string devices=Path.GetTempFileName();
			string table="net\tprogrammable\tIntel(R) PRO/1000 MT Network Connection\nnet\t-\tWAN Miniport (IP)\nkeyboard\tprogrammable\tHID Keyboard Device\n";
			// More wake-capable devices than a pipe holds, before the last adapter
			table+=new System.Text.StringBuilder().Insert(0, "keyboard\tprogrammable\tHID Keyboard Device\n", 5000) + "net\tprogrammable\tRealtek PCIe GbE Family Controller\n";
			File.WriteAllText(devices, table);

			Assert.Equal(0, runSetWOL(devices));
			// Only rows starting net, programmable change; the WAN row and every keyboard row must
			// stay exactly as written.
			Assert.Equal(table.Replace("net\tprogrammable", "net\tarmed"), File.ReadAllText(devices));
			File.Delete(devices);
		}

		[Fact]
		public void ExitsOneWherePowercfgFails()
		{
			// A fresh GUID name makes STUB_DEVICES point at a file that does not exist.
			Assert.Equal(1, runSetWOL(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
		}

		[Fact]
		public void StartProcessReturnsTheExitCode()
		{
			Assert.Equal(3, Form1.startProcess(new Process { StartInfo = new ProcessStartInfo("sh", "-c \"exit 3\"") { UseShellExecute=false } }, true));
			Assert.Equal(1, Form1.startProcess(new Process { StartInfo = new ProcessStartInfo("no-such-program") { UseShellExecute=false } }, true));
		}
	}
}
