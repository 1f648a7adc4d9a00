/*
 * HardDriveCollection queries WMI's Win32_DiskDrive once, in its constructor. It keeps one
 * HardDrive per returned drive, holding Model, SerialNumber and InterfaceType as trimmed strings.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Brivanex
{
	public class HardDrive
	{
		public string Model { get; set; }
		public string SerialNo { get; set; }
		public string InterfaceType { get; set; }
	}

	/// <summary>
	/// The hard drives of this machine, read through WMI.
	/// </summary>
	public class HardDriveCollection
	{
		private List<HardDrive> hardDriveList = new List<HardDrive>();

		public HardDriveCollection()
		{
			ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
			foreach (ManagementObject mo in searcher.Get())
			{
				HardDrive drive = new HardDrive();
				// Convert.ToString turns a null property into an empty string, so Trim never
				// receives null.
				drive.Model = Convert.ToString(mo["Model"]).Trim();
				drive.SerialNo = Convert.ToString(mo["SerialNumber"]).Trim();
				drive.InterfaceType = Convert.ToString(mo["InterfaceType"]).Trim();
				this.hardDriveList.Add(drive);
			}
		}

		public List<HardDrive> HardDriveList
		{
			get { return this.hardDriveList; }
		}
	}
}
