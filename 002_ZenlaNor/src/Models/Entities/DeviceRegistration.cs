/*
 * Pairs a device's platform and handle with a list of tags.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
	public class DeviceRegistration
	{
		public string Platform { get; set; }
		public string Handle { get; set; }
		public List<string> Tags { get; set; }
	}
}
