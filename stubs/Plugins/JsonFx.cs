// Stand-in for the JsonFx.Json plug-in: its reader, handing on to System.Text.Json. Objects come
// back as dictionaries, arrays as object[], numbers as int, long or double.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		public static object Deserialize(string value)
		{
			using (var doc = JsonDocument.Parse(value)) return Read(doc.RootElement);
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(Read).ToArray();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					if (e.TryGetInt32(out int i)) return i;
					if (e.TryGetInt64(out long l)) return l;
					return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
