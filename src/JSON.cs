using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON
{
	/// <summary>
	/// Decodes JSON text into Hashtable (object), ArrayList (array), double (every number), string,
	/// bool and null. The parsing itself is Newtonsoft.Json's.
	/// </summary>
	public class JSON
	{
		/// <summary>
		/// Returns null when the text is not valid JSON.
		/// </summary>
		public static object JsonDecode(string json)
		{
			try {
				var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
				return Convert(JsonConvert.DeserializeObject<JToken>(json, settings));
			} catch (JsonException) {
				return null;
			}
		}

		private static object Convert(JToken token)
		{
			if (token == null) {
				return null;
			}
			switch (token.Type) {
				case JTokenType.Object:
					Hashtable table = new Hashtable();
					foreach (JProperty property in ((JObject)token).Properties()) {
						table[property.Name] = Convert(property.Value);
					}
					return table;
				case JTokenType.Array:
					ArrayList list = new ArrayList();
					foreach (JToken item in token) {
						list.Add(Convert(item));
					}
					return list;
				case JTokenType.Integer:
				case JTokenType.Float:
					return token.Value<double>();
				case JTokenType.Boolean:
					return token.Value<bool>();
				case JTokenType.String:
					return token.Value<string>();
				default:
					return null;
			}
		}
	}
}
