using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using MelviLix.Helpers.Serialization.Converters;
using MelviLix.Object.Namespace;
using Timer = System.Timers.Timer;

namespace MelviLix.Helpers.Serialization;

public static class NorsavanSerializer
{
    /// <summary>
    ///     Most serializer-generated object graphs fit comfortably in a depth of 64,
    ///     but complex use-cases (such as deeply nested UI or document structures)
    ///     can exceed this limit. Raising the cap to 256 accommodates those
    ///     scenarios while still preventing infinite recursion.
    /// </summary>
    public const int MaxSerializationDepth = 256;

    private static readonly Lazy<JsonSerializerOptions> _defaultOptions =
        new(() => GetOptions(NORSAVANSerializerContextEnum.Default));

    private static readonly Lazy<JsonSerializerOptions> _dbOptions =
        new(() => GetOptions(NORSAVANSerializerContextEnum.Db));

    private static readonly ConcurrentDictionary<JsonSerializerOptions, JsonSerializerOptions>
        _objectConverterOptionsCache = new();

    private static readonly ConcurrentDictionary<JsonSerializerOptions, JsonSerializerOptions>
        _nonObjectConverterOptionsCache = new();

    /// <summary>
    ///     Gets the converters used for general serialization.
    /// </summary>
    public static readonly List<JsonConverter> DefaultConverters = new()
    {
        new GenericObjectConverter(NORSAVANSerializerContextEnum.Default),
        new SimpleObjectConverter(),
        new TypeToStringConverter(),
        new PropertyInfoConverter(),
        new CultureInfoConverter(),
        new IPAddressConverter(),
        new ArrayListConverter()
    };

    /// <summary>
    ///     Gets the converters used for database serialization.
    /// </summary>
    public static readonly List<JsonConverter> DbConverters = new()
    {
        new GenericObjectConverter(NORSAVANSerializerContextEnum.Db),
        new SimpleObjectConverter(),
        new TypeToStringConverter(),
        new PropertyInfoConverter(),
        new CultureInfoConverter(),
        new IPAddressConverter(),
        new ArrayListConverter()
    };

    /// <summary>
    ///     Type-preserving converter for polymorphic object serialization.
    /// </summary>
    [SuppressMessage("Trimming",
        "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break the application.")]
    [SuppressMessage("AOT", "IL3050:Calling members annotated with 'RequiresDynamicCodeAttribute' may break functionality",
        Justification = "<Pending>")]
    public static JsonConverter<object> TypePreservingConverter =
        (JsonConverter<object>)Activator.CreateInstance(typeof(TypePreservingConverter))!;

    /// <summary>
    ///     Gets the default JSON serializer options used for general serialization.
    /// </summary>
    /// <remarks>
    ///     These options include support for including fields,
    ///     string-to-number conversion, miscellaneous of converters, and increased depth.
    /// </remarks>
    public static JsonSerializerOptions DefaultOptions => _defaultOptions.Value;

    /// <summary>
    ///     Gets the JSON serializer options used for database serialization.
    /// </summary>
    public static JsonSerializerOptions DbOptions => _dbOptions.Value;

    /// <summary>
    ///     Reports deserialization errors consistently across the codebase
    /// </summary>
    /// <param name="context">Description of where the error occurred</param>
    /// <param name="error">The exception that was thrown</param>
    public static void ReportDeserializationError(string context, Exception error)
    {
        Console.WriteLine($"Deserialization error ({context}): {error}");
    }

    [SuppressMessage("Trimming",
        "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break the application.")]
    [SuppressMessage("AOT", "IL3050:Calling members annotated with 'RequiresDynamicCodeAttribute' may break functionality",
        Justification = "<Pending>")]
    public static JsonSerializerOptions GetOptions(NORSAVANSerializerContextEnum context)
    {
        // Create options with common settings but without context-specific converters
        var options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals,
            MaxDepth = MaxSerializationDepth
        };

        // Add context-specific converters explicitly rather than using a catch-all
        switch (context)
        {
            case NORSAVANSerializerContextEnum.Default:
                foreach (var converter in DefaultConverters) options.Converters.Add(converter);
                break;

            case NORSAVANSerializerContextEnum.Db:
                foreach (var converter in DbConverters) options.Converters.Add(converter);
                break;
        }

        return options;
    }

    /// <summary>
    ///     Write an object serialized with the specified context to the file
    /// </summary>
    /// <param name="filename">The file to store the serialized object</param>
    /// <param name="data">The object to serialize and write to the file</param>
    /// <param name="context">The serializer context to use (defaults to Default)</param>
    public static void WriteFile(string filename, object data, NORSAVANSerializerContextEnum context = NORSAVANSerializerContextEnum.Default)
    {
        var options = context == NORSAVANSerializerContextEnum.Db ? DbOptions : DefaultOptions;
        var data64 = JsonSerializer.Serialize(data, options);
        File.WriteAllText(filename, data64);
    }

    /// <summary>
    ///     Read a serialized type from the specified file
    /// </summary>
    /// <param name="filename">The File to read</param>
    /// <param name="context">The serializer context to use (defaults to Default)</param>
    /// <typeparam name="T">The type to load the serialized object into</typeparam>
    /// <returns>The de-serialized object</returns>
    public static T ReadFromFile<T>(string filename, NORSAVANSerializerContextEnum context = NORSAVANSerializerContextEnum.Default) where T : new()
    {
        if (File.Exists(filename))
        {
            var options = context == NORSAVANSerializerContextEnum.Db ? DbOptions : DefaultOptions;
            return JsonSerializer.Deserialize<T>(File.ReadAllText(filename), options)!;
        }

        return new T();
    }

    /// <summary>
    ///     Serialize an object to a string
    /// </summary>
    /// <param name="obj">The object to be serialized</param>
    /// <param name="context">The serializer context to use (defaults to Default)</param>
    /// <returns>The serialized string</returns>
    public static string Serialize(object obj, NORSAVANSerializerContextEnum context = NORSAVANSerializerContextEnum.Default)
    {
        try
        {
            var options = context == NORSAVANSerializerContextEnum.Db ? DbOptions : DefaultOptions;
            return JsonSerializer.Serialize(obj, options);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    ///     Deserialize an object from a string
    /// </summary>
    /// <param name="json">The json string to be deserialized</param>
    /// <param name="type"> The type of object to Deserialize the string into</param>
    /// <param name="context">The serializer context to use (defaults to Default)</param>
    /// <returns>The deserialized object</returns>
    public static object? Deserialize(string? json, Type type,
        NORSAVANSerializerContextEnum context = NORSAVANSerializerContextEnum.Default)
    {
        try
        {
            if (json == null)
                return null;

            var options = context == NORSAVANSerializerContextEnum.Db ? DbOptions : DefaultOptions;
            return JsonSerializer.Deserialize(json, type, options);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    ///     Deserialize an object from a string
    /// </summary>
    /// <param name="element">The json element to be deserialized</param>
    /// <param name="type"> The type of object to Deserialize the element into</param>
    /// <param name="context">The serializer context to use (defaults to Default)</param>
    /// <returns>The deserialized object</returns>
    public static object? Deserialize(JsonElement element, Type type,
        NORSAVANSerializerContextEnum context = NORSAVANSerializerContextEnum.Default)
    {
        try
        {
            var options = context == NORSAVANSerializerContextEnum.Db ? DbOptions : DefaultOptions;
            return JsonSerializer.Deserialize(element, type, options);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    ///     Deserialize an object from a string
    /// </summary>
    /// <param name="json">The json string to be deserialized</param>
    /// <param name="context">The serializer context to use (defaults to Default)</param>
    /// <typeparam name="T"> The type of object to Deserialize the string into</typeparam>
    /// <returns>The deserialized object</returns>
    public static T? Deserialize<T>(string json, NORSAVANSerializerContextEnum context = NORSAVANSerializerContextEnum.Default)
    {
        try
        {
            if (json == null)
                return default;

            var options = context == NORSAVANSerializerContextEnum.Db ? DbOptions : DefaultOptions;
            return JsonSerializer.Deserialize<T>(json, options);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    ///     Deserialize an object from a string
    /// </summary>
    /// <param name="element">The json element to be deserialized</param>
    /// <param name="context">The serializer context to use (defaults to Default)</param>
    /// <typeparam name="T"> The type of object to Deserialize the element into</typeparam>
    /// <returns>The deserialized object</returns>
    public static T? Deserialize<T>(JsonElement element, NORSAVANSerializerContextEnum context = NORSAVANSerializerContextEnum.Default)
    {
        try
        {
            var options = context == NORSAVANSerializerContextEnum.Db ? DbOptions : DefaultOptions;
            return JsonSerializer.Deserialize<T>(element, options);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    public static string SerializeToBase64(object obj, NORSAVANSerializerContextEnum context = NORSAVANSerializerContextEnum.Default)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(Serialize(obj, context)));
    }

    public static T? DeserializeFromBase64<T>(string base64String, NORSAVANSerializerContextEnum context = NORSAVANSerializerContextEnum.Default)
    {
        return Deserialize<T>(Encoding.UTF8.GetString(Convert.FromBase64String(base64String)), context);
    }

    public static async Task<Stream> SerializeToStreamAsync(object obj, CancellationToken token, NORSAVANSerializerContextEnum context = NORSAVANSerializerContextEnum.Default)
    {
        try
        {
            var options = context == NORSAVANSerializerContextEnum.Db ? DbOptions : DefaultOptions;
            var utf8Json = new MemoryStream();
            await JsonSerializer.SerializeAsync(utf8Json, obj, options, token);
            utf8Json.Position = 0;
            return utf8Json;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    [Obsolete("Use async overload $DeserializeStreamAsync instead.")]
    public static T? DeserializeStream<T>(Stream stream, NORSAVANSerializerContextEnum context = NORSAVANSerializerContextEnum.Default)
    {
        return DeserializeStreamAsync<T>(stream, context: context).GetAwaiter().GetResult();
    }

    public static async Task<T?> DeserializeStreamAsync<T>(Stream stream, CancellationToken ct = default,  NORSAVANSerializerContextEnum context = NORSAVANSerializerContextEnum.Default)
    {
        var options = context == NORSAVANSerializerContextEnum.Db ? DbOptions : DefaultOptions;
        return await JsonSerializer.DeserializeAsync<T>(stream, options, ct);
    }

    [SuppressMessage("Trimming",
        "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break the application.")]
    [SuppressMessage("AOT", "IL3050:Calling members annotated with 'RequiresDynamicCodeAttribute' may break functionality",
        Justification = "<Pending>")]
    public static void WriteValue(Utf8JsonWriter writer, string? key, object? objectValue, JsonSerializerOptions options)
    {
        if (key != null) writer.WritePropertyName(key);

        switch (objectValue)
        {
            case Enum value:
                writer.WriteNumberValue(Convert.ToDecimal(value));
                break;
            case Guid guid:
                writer.WriteStringValue(guid.ToString());
                break;
            case string text:
                writer.WriteStringValue(text);
                break;
            case DateTime dateTime:
                writer.WriteStringValue(dateTime);
                break;
            case long num:
                writer.WriteNumberValue(num);
                break;
            case int num2:
                writer.WriteNumberValue(num2);
                break;
            case float num3:
                WriteDouble(writer, num3);
                break;
            case double num4:
                WriteDouble(writer, num4);
                break;
            case decimal @decimal:
                writer.WriteNumberValue(@decimal);
                break;
            case bool flag:
                writer.WriteBooleanValue(flag);
                break;
            case byte[] value2:
                writer.WriteBase64StringValue(value2);
                break;
            case Dictionary<string, object?> dictionary:
                writer.WriteStartObject();
                foreach (var keyValuePair in dictionary)
                {
                    WriteValue(writer, keyValuePair.Key, keyValuePair.Value, options);
                }

                writer.WriteEndObject();
                break;
            case object?[] array:
                writer.WriteStartArray();
                foreach (var item in array)
                {
                    WriteValue(writer, null, item, options);
                }

                writer.WriteEndArray();
                break;
            case ArrayList newList:
                JsonSerializer.Serialize(writer, newList, options);
                break;
            case IList list:
            {
                writer.WriteStartArray();

                var arrayListOptions = options;
                var argumentTypes = list.GetType().GetGenericArguments();
                if (list.GetType().IsGenericType && argumentTypes.SingleOrDefault() == typeof(object))
                    arrayListOptions = GetObjectConverterOptions(options);

                var data = new object?[list.Count];
                list.CopyTo(data, 0);

                foreach (var item in data)
                {
                    WriteValue(writer, null, item, arrayListOptions);
                }

                writer.WriteEndArray();
                break;
            }
            case Type type:
                writer.WriteStringValue(Reflector.GetTypeString(type));
                break;
            case not null:
                JsonSerializer.Serialize(writer, objectValue, options);
                break;
            default:
                writer.WriteNullValue();
                break;
        }
    }

    private static void WriteDouble(Utf8JsonWriter writer, double value)
    {
        if (!double.IsNaN(value) && !double.IsInfinity(value))
        {
            writer.WriteNumberValue(value);
        }
        else if (double.IsNaN(value))
        {
            writer.WriteStringValue("NaN");
        }
        else if (double.IsPositiveInfinity(value))
        {
            writer.WriteStringValue("Infinity");
        }
        else
        {
            writer.WriteStringValue("-Infinity");
        }
    }

    /// <summary>
    ///     Reads a typed value from a Utf8 json stream
    /// </summary>
    /// <param name="ty"> The type of object to read</param>
    /// <param name="reader"> The reader</param>
    /// <param name="options"></param>
    /// <returns>A typed object</returns>
    [SuppressMessage("Trimming",
        "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break the application.")]
    [SuppressMessage("AOT", "IL3050:Calling members annotated with 'RequiresDynamicCodeAttribute' may break functionality",
        Justification = "<Pending>")]
    public static object? ReadValue(Type ty, ref Utf8JsonReader reader, JsonSerializerOptions options)
    {
        ty = Nullable.GetUnderlyingType(ty) ?? ty;

        switch (reader.TokenType)
        {
            case JsonTokenType.String:
            {
                if (ty.IsEnum)
                {
                    var enumStr = reader.GetString();
                    var enumValues = Enum.GetValues(ty);
                    foreach (var enumValue in enumValues)
                    {
                        if (enumValue.ToString() == enumStr)
                            return enumValue;
                    }
                }

                if (ty == typeof(Guid))
                    return reader.TryGetGuid(out var guid) ? guid : Guid.Empty;

                if (ty == typeof(DateTime))
                    return reader.TryGetDateTime(out var dateTime) ? dateTime : DateTime.MinValue;

                if (ty == typeof(byte[]))
                {
                    var base64String = reader.GetString();
                    return base64String != null ? Convert.FromBase64String(base64String) : Array.Empty<byte>();
                }

                var value = reader.GetString();
                if ((ty == typeof(double) || ty == typeof(float) || ty == typeof(object)))
                {
                    if (value == "-Infinity") return ty == typeof(float) ? (object)float.NegativeInfinity : double.NegativeInfinity;
                    if (value == "Infinity") return ty == typeof(float) ? (object)float.PositiveInfinity : double.PositiveInfinity;
                    if (value == "NaN" || value == "NotANumber") return ty == typeof(float) ? (object)float.NaN : double.NaN;
                }

                // Use a specific converter for other types when one is registered; types that are not
                // IConvertible (TimeSpan, Version) are read by the serializer from their string form
                if (ty != typeof(string) && ty != typeof(object) &&
                    (options.Converters.Any(converter => converter.CanConvert(ty)) || !typeof(IConvertible).IsAssignableFrom(ty)))
                    return JsonSerializer.Deserialize(ref reader, ty, options);

                return value;
            }

            case JsonTokenType.False:
                return false;
            case JsonTokenType.True:
                return true;
            case JsonTokenType.Null:
                return null;

            case JsonTokenType.Number:
                try
                {
                    return NumericTypes.ReadNumber(ref reader, ty);
                }
                catch (Exception)
                {
                    return 0;
                }

            case JsonTokenType.StartObject:
            {
                try
                {
                    var peekReader = reader; // clone for peeking

                    // Check for $type discriminator and honor it
                    // Handle both object and abstract types from $type discriminators (like StandardNamespace)
                    if ((ty == typeof(object) || ty.IsAbstract))
                    {
                        if (peekReader.Read() && peekReader.TokenType == JsonTokenType.PropertyName &&
                            peekReader.GetString() == "$type")
                        {
                            peekReader.Read();
                            var resolvedType = Reflector.ResolveTypeString(peekReader.GetString());
                            if (resolvedType != null)
                                return JsonSerializer.Deserialize(ref reader, resolvedType, options);
                        }
                    }

                    return JsonSerializer.Deserialize(ref reader, ty, options);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    while (reader.Read())
                        if (reader.TokenType == JsonTokenType.EndObject)
                            break;
                    throw;
                }
            }
            case JsonTokenType.StartArray:
            {
                if (typeof(IList).IsAssignableFrom(ty))
                {
                    if (ty.IsArray)
                    {
                        var arrTy = ty.GetElementType()!;
                        var arr = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(arrTy))!;
                        while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                        {
                            var value = ReadArrayObject(ref reader, arrTy, options);
                            if (value is not null)
                                arr.Add(value);
                        }

                        var array = Array.CreateInstance(arrTy, arr.Count);
                        arr.CopyTo(array, 0);
                        return array;
                    }
                    else if (ty == typeof(ArrayList))
                    {
                        return JsonSerializer.Deserialize<ArrayList>(ref reader, options);
                    }
                    else
                    {
                        var arrayListOptions = options;
                        var curType = ty.GetGenericArguments().SingleOrDefault() ?? typeof(object);
                        if (curType == typeof(object))
                        {
                            // Use the TypePreservingConverter for object lists
                            arrayListOptions = GetObjectConverterOptions(arrayListOptions);
                        }

                        var arr =
                            (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(curType!))!;
                        while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                        {
                            var value = ReadArrayObject(ref reader, curType!, arrayListOptions);
                            if (value is not null)
                                arr.Add(value);
                        }

                        return arr;
                    }
                }

                reader.Skip();
                break;
            }
        }

        return null;
    }

    [SuppressMessage("Trimming",
        "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break the application.")]
    [SuppressMessage("AOT", "IL3050:Calling members annotated with 'RequiresDynamicCodeAttribute' may break functionality",
        Justification = "<Pending>")]
    public static object? ReadArrayObject(ref Utf8JsonReader reader, Type ot, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.StartObject or JsonTokenType.String or JsonTokenType.Number
                or JsonTokenType.True or JsonTokenType.False or JsonTokenType.StartArray:
            {
                return JsonSerializer.Deserialize(ref reader, ot, options);
            }
        }

        return null;
    }

    /// <summary>
    ///     Gets a JsonSerializerOptions instance with the TypePreservingConverter explicitly added.
    ///     This preserves ALL converters from the base options, including:
    ///     - GenericObjectConverter for TObject types
    ///     - SimpleObjectConverter for object types
    ///     - All other custom converters
    ///     Results are cached for performance.
    /// </summary>
    /// <param name="options">The base serializer options.</param>
    public static JsonSerializerOptions GetObjectConverterOptions(JsonSerializerOptions options)
    {
        return _objectConverterOptionsCache.GetOrAdd(options, baseOptions =>
        {
            var newOptions = new JsonSerializerOptions(baseOptions);
            newOptions.Converters.Add(TypePreservingConverter);
            newOptions.MakeReadOnly(true);
            _nonObjectConverterOptionsCache.TryAdd(newOptions, baseOptions);
            return newOptions;
        });
    }

    /// <summary>
    ///     Gets a JsonSerializerOptions instance without the TypePreservingConverter.
    ///     If the options don't have the TypePreservingConverter, they're returned as-is.
    ///     Results are cached for performance.
    /// </summary>
    /// <param name="options">The serializer options.</param>
    public static JsonSerializerOptions GetNonObjectConverterOptions(JsonSerializerOptions options)
    {
        return _nonObjectConverterOptionsCache.GetOrAdd(options, opts =>
        {
            if (!opts.Converters.Any(x => x is TypePreservingConverter _))
                return opts;

            var newOptions = new JsonSerializerOptions(opts);
            var converterToRemove = newOptions.Converters.FirstOrDefault(x => x is TypePreservingConverter _);
            if (converterToRemove != null) newOptions.Converters.Remove(converterToRemove);

            newOptions.MakeReadOnly(true);
            return newOptions;
        });
    }
}
