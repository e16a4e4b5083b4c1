/*
 * Hand-rolled JSON writer: Serialize starts a StringBuilder, Write dispatches on the runtime type
 * and recurses into dictionaries, sequences and public members with a growing depth, and
 * WriteString quotes and escapes every string emitted. The order of checks in Write matters, since
 * later tests would also match earlier types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Xamarin.InsightsCore
{
	static class TinyJson
	{
		internal const string MaxRecursionLevelReached = "X-Xamarin-MaxRecursionLevelReached";

		/// <summary>
		/// Objects and arrays nested deeper than this are written as the marker.
		/// </summary>
		const int MaxRecursionLevel = 10;

		/// <summary>
		/// Public fields and properties under camel-case names, dictionaries as objects, sequences
		/// as arrays. Skips [JsonIgnore] members and [JsonFieldType] members of disabled collection
		/// types. An exception is its type, message, stack trace and inner exception; an assembly
		/// its full name; bytes are base64.
		/// </summary>
		public static string Serialize(object value)
		{
			var json = new StringBuilder();
			Write(json, value, 0);
			return json.ToString();
		}

		static void Write(StringBuilder json, object value, int level)
		{
			if (value == null)
			{
				json.Append("null");
				return;
			}
			// Checked before the primitive branch because bool is primitive but not IFormattable,
			// so the cast there would fail.
			if (value is bool)
			{
				json.Append((bool)value ? "true" : "false");
				return;
			}
			// Numbers go out unquoted in invariant culture, so 1.5 stays 1.5 under a comma-decimal
			// locale; char is primitive but is sent to the string branch, and decimal is included
			// here although it is not primitive.
			if (value.GetType().IsPrimitive && !(value is char) || value is decimal)
			{
				json.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
				return;
			}
			// Other IFormattable values, such as enums, DateTime or Guid, become quoted invariant
			// strings.
			if (value is string || value is char || value is IFormattable)
			{
				WriteString(json, Convert.ToString(value, CultureInfo.InvariantCulture));
				return;
			}
			if (value is Assembly)
			{
				WriteString(json, ((Assembly)value).FullName);
				return;
			}
			// Must precede the sequence branch, or a byte array would be written as an array of
			// numbers.
			if (value is byte[])
			{
				WriteString(json, Convert.ToBase64String((byte[])value));
				return;
			}
			// Placed after the scalar cases, so only containers and objects are cut: with level 0
			// at the top, a container nested eleven deep becomes the marker string.
			if (level > MaxRecursionLevel)
			{
				WriteString(json, MaxRecursionLevelReached);
				return;
			}

			var exception = value as Exception;
			if (exception != null)
			{
				// The inner exception is written one level deeper, so a long chain is cut off by
				// the depth limit.
				value = new Dictionary<string, object>
				{
					{ "type", exception.GetType().FullName },
					{ "message", exception.Message },
					{ "stackTrace", Device.PlatformServices.GetExceptionProcessor().GetStackTrace(exception) },
					{ "innerException", exception.InnerException },
				};
			}

			var separator = "";
			// Dictionaries are tested before IEnumerable because they are also enumerable; each
			// key is turned into a string.
			var dictionary = value as IDictionary;
			if (dictionary != null)
			{
				json.Append('{');
				foreach (DictionaryEntry entry in dictionary)
				{
					json.Append(separator);
					separator = ",";
					WriteString(json, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					json.Append(':');
					Write(json, entry.Value, level + 1);
				}
				json.Append('}');
				return;
			}

			var sequence = value as IEnumerable;
			if (sequence != null)
			{
				json.Append('[');
				foreach (var item in sequence)
				{
					json.Append(separator);
					separator = ",";
					Write(json, item, level + 1);
				}
				json.Append(']');
				return;
			}

			json.Append('{');
			foreach (var member in value.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
			{
				var field = member as FieldInfo;
				var property = member as PropertyInfo;
				var fieldType = member.GetCustomAttribute<JsonFieldType>();
				// GetMembers also returns methods; only fields and properties get through.
				if (field == null && property == null || member.IsDefined(typeof(JsonIgnore))
					|| fieldType != null && (Device.DisabledCollectionTypes & fieldType.IgnoredType) != 0)
					continue;

				json.Append(separator);
				separator = ",";
				// Lower-cases the first letter only, so TrackId becomes trackId.
				WriteString(json, char.ToLowerInvariant(member.Name[0]) + member.Name.Substring(1));
				json.Append(':');
				Write(json, field != null ? field.GetValue(value) : property.GetValue(value), level + 1);
			}
			json.Append('}');
		}

		/// <summary>
		/// Escapes quotes, backslashes and control characters (as \uXXXX), so Regex.Unescape reads
		/// it back.
		/// </summary>
		static void WriteString(StringBuilder json, string text)
		{
			json.Append('"');
			foreach (var c in text)
			{
				if (c == '"' || c == '\\')
					json.Append('\\').Append(c);
				else if (c < ' ')
					json.Append("\\u").Append(((int)c).ToString("x4"));
				else
					json.Append(c);
			}
			json.Append('"');
		}
	}
}
