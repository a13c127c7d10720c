/*
 * Immutable launch event: its key, config key and message are set once in the constructor and are
 * read-only afterwards.
 */
using ZenlaNor.Interfaces;

namespace ZenlaNor.Models
{
	public class LaunchEvent
	{
		public LaunchEventKey Key { get; }
		public string ConfigKey { get; }
		public string EventMessage { get; }

		public LaunchEvent(LaunchEventKey key, string configKey, string eventMessage)
		{
			Key = key;
			ConfigKey = configKey;
			EventMessage = eventMessage;
		}
	}

}
