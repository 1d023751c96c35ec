/*
 * Internal contract for reading and writing named string values, either one at a time or in
 * batches through dictionaries.
 */
using System.Collections.Generic;

namespace ADSyncService.Configuration
{
	internal interface IRegistryKeyLoader
	{
		string GetValue(string name, string defaultValue);
		void SetValue(string name, string value);
		Dictionary<string, string> LoadValues(IEnumerable<string> keys);
		void SaveValues(Dictionary<string, string> values);

		string[] GetValueNames();
	}
}
