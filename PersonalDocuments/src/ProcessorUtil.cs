using System;
using System.Management;

namespace Brivanex
{
	/// <summary>
	/// Reads the processor id through WMI.
	/// </summary>
	public class ProcessorUtil
	{
		public string GetCPUId()
		{
			ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor");
			foreach (ManagementObject mo in searcher.Get())
			{
				return Convert.ToString(mo["ProcessorId"]);
			}
			return "";
		}
	}
}
