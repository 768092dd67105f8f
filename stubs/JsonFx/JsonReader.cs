// Stand-in for JsonFx's JsonReader (Pathfinding.Serialization.JsonFx, not available here): hands the text
// on to System.Text.Json, public fields included.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pathfinding.Serialization.JsonFx
{
	public static class JsonReader
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			NumberHandling = JsonNumberHandling.AllowReadingFromString
		};

		public static T Deserialize<T>(string value)
		{
			return JsonSerializer.Deserialize<T>(value, options);
		}
	}
}
