// Stands in for System.Management (WMI, not implemented by Mono): answers Win32_Processor and Win32_DiskDrive from /proc/cpuinfo and /sys/block.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management
{
	public class ManagementObject
	{
		internal readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public object this[string propertyName]
		{
			// A property this stub did not fill throws KeyNotFoundException, where the real
			// ManagementObject throws a ManagementException.
			get { return this.properties[propertyName]; }
		}
	}

	public class ManagementObjectCollection : ReadOnlyCollection<ManagementObject>
	{
		internal ManagementObjectCollection(IList<ManagementObject> list) : base(list)
		{
		}
	}

	public class ManagementObjectSearcher
	{
		private static readonly string[] edxFlags = ("fpu vme de pse tsc msr pae mce cx8 apic - sep mtrr pge mca cmov "
			+ "pat pse36 pn clflush - dts acpi mmx fxsr sse sse2 ss ht tm ia64 pbe").Split(' ');
		private readonly string queryString;

		public ManagementObjectSearcher(string queryString)
		{
			this.queryString = queryString;
		}

		public ManagementObjectCollection Get()
		{
			// Only the class name after FROM is read; the selected properties and any WHERE clause
			// are ignored, whereas WMI applies the whole WQL query. Any class other than the two
			// below throws here, while WMI answers any class it knows.
			string wmiClass = Regex.Match(this.queryString, @"\bfrom\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
			if (wmiClass.Equals("Win32_Processor", StringComparison.OrdinalIgnoreCase))
			{
				return new ManagementObjectCollection(Processors());
			}
			if (wmiClass.Equals("Win32_DiskDrive", StringComparison.OrdinalIgnoreCase))
			{
				return new ManagementObjectCollection(DiskDrives());
			}
			throw new NotSupportedException("WMI class not answered here: " + wmiClass);
		}

		private static List<ManagementObject> Processors()
		{
			List<ManagementObject> result = new List<ManagementObject>();
			HashSet<string> sockets = new HashSet<string>();
			foreach (string block in Regex.Split(File.ReadAllText("/proc/cpuinfo"), @"\n\s*\n"))
			{
				Dictionary<string, string> cpu = new Dictionary<string, string>();
				foreach (Match m in Regex.Matches(block, @"^([^:\n]*?)\s*:\s*(.*)$", RegexOptions.Multiline))
				{
					cpu[m.Groups[1].Value] = m.Groups[2].Value.Trim();
				}
				string socket;
				if (!cpu.ContainsKey("processor") || !sockets.Add(cpu.TryGetValue("physical id", out socket) ? socket : "0"))
				{
					continue;
				}
				ManagementObject mo = new ManagementObject();
				mo.properties["ProcessorId"] = ProcessorId(cpu);
				result.Add(mo);
			}
			return result;
		}

		private static string ProcessorId(Dictionary<string, string> cpu)
		{
			string value;
			uint edx = 0;
			if (cpu.TryGetValue("flags", out value))
			{
				string[] flags = value.Split(' ');
				for (int bit = 0; bit < 32; bit++)
				{
					if (flags.Contains(edxFlags[bit]))
					{
						edx |= 1u << bit;
					}
				}
			}
			uint family = cpu.TryGetValue("cpu family", out value) ? uint.Parse(value) : 0;
			uint model = cpu.TryGetValue("model", out value) ? uint.Parse(value) : 0;
			uint stepping = cpu.TryGetValue("stepping", out value) ? uint.Parse(value) : 0;
			uint eax = family < 15 ? family << 8 : (15u << 8) | ((family - 15) << 20);
			eax |= ((model >> 4) << 16) | ((model & 15) << 4) | (stepping & 15);
			return edx.ToString("X8") + eax.ToString("X8");
		}

		private static List<ManagementObject> DiskDrives()
		{
			List<ManagementObject> result = new List<ManagementObject>();
			string[] disks = Directory.GetDirectories("/sys/block");
			Array.Sort(disks, StringComparer.Ordinal);
			foreach (string disk in disks)
			{
				string name = Path.GetFileName(disk);
				string device = Path.Combine(disk, "device");
				if (Regex.IsMatch(name, "^(loop|ram|zram|sr)") || !Directory.Exists(device))
				{
					continue;
				}
				string model = Read(device, "model")
					?? (Read(device, "vendor") + " " + Regex.Match(Read(device, "uevent") ?? "", "DRIVER=(.*)").Groups[1].Value).Trim();
				byte[] link = new byte[4096];
				int length = readlink(disk, link, link.Length);
				string path = length > 0 ? Encoding.UTF8.GetString(link, 0, length) : "";
				ManagementObject mo = new ManagementObject();
				mo.properties["Model"] = model;
				mo.properties["SerialNumber"] = Read(disk, "serial") ?? Read(device, "serial") ?? Read(device, "wwid") ?? "";
				mo.properties["InterfaceType"] = path.Contains("/usb") ? "USB" : path.Contains("/ata") ? "IDE" : "SCSI";
				result.Add(mo);
			}
			return result;
		}

		[DllImport("libc")]
		private static extern int readlink(string path, byte[] buffer, int size);

		private static string Read(string folder, string file)
		{
			string path = Path.Combine(folder, file);
			return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
		}
	}
}
