/*
 * Lets Json.NET store a Unity Vector2 as an object of its two fields: the serializer asks
 * CanConvert for each value's type, WriteJson writes x and y, and ReadJson builds a new vector
 * from them.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Writes a Vector2 as {"x":..,"y":..} and reads it back.
/// </summary>
public class Vector2Converter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(Vector2);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        Vector2 v = (Vector2)value;
        writer.WriteStartObject();
        writer.WritePropertyName("x");
        writer.WriteValue(v.x);
        writer.WritePropertyName("y");
        writer.WriteValue(v.y);
        writer.WriteEndObject();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // The whole object is loaded first; any properties other than x and y are ignored.
        JObject o = JObject.Load(reader);
        return new Vector2((float)o["x"], (float)o["y"]);
    }
}
