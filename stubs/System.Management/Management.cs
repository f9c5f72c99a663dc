// Stand-in for WMI, which these machines lack: its Win32_NetworkAdapter instances are
// the rows of KIND net in the device table named by the environment variable STUB_DEVICES.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
	public class ManagementClass
	{
		/// <summary>
		/// Path ignored; real WMI enumerates the class it names.
		/// </summary>
		public ManagementClass(string path)
		{
		}

		public ManagementObjectCollection GetInstances(EnumerationOptions options)
		{
			ManagementObjectCollection moc=new ManagementObjectCollection();
			foreach (string line in File.ReadAllLines(Environment.GetEnvironmentVariable("STUB_DEVICES")))
			{
				string[] fields=line.Split('\t');
				if (fields[0]=="net")
				{
					ManagementObject mo=new ManagementObject();
					mo.Properties["Name"]=new PropertyData();
					mo.Properties["Name"].Value=fields[2];
					moc.Add(mo);
				}
			}
			return moc;
		}
	}

	public class EnumerationOptions
	{
		public bool EnumerateDeep;
	}

	public class ManagementObjectCollection : List<ManagementObject>
	{
	}

	public class ManagementObject
	{
		public Dictionary<string,PropertyData> Properties=new Dictionary<string,PropertyData>();
	}

	public class PropertyData
	{
		public object Value;
	}
}
