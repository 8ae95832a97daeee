/*
 * Round-trips a sample object through BSON with Json.NET. It serializes the object into a memory
 * stream, logs the bytes as Base64, then reads the same bytes back and logs the restored
 * StringValue.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

using System.IO;

namespace RenleRa.Json.Examples
{
    public class JNBsonSample
    {
        public void Sample()
        {
            var simpleObject = new JNSimpleObjectModel
            {
                IntValue = 5,
                FloatValue = 4.98f,
                StringValue = "Simple Object",
                IntList = new List<int> { 4, 7, 25, 34 },
                ObjectType = JNObjectType.BaseClass,
            };
            // Declared outside the first using so the bytes outlive the write stream and feed the
            // read below.
            var serialized = new byte[0];
            using (var ms = new MemoryStream())
            {
                // The writer's using block ends before ms.ToArray reads the stream, so the writer
                // is closed by then.
                using (var writer = new BsonWriter(ms))
                {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(writer, simpleObject);
                }

                serialized = ms.ToArray();

                var base64 = Convert.ToBase64String(serialized);

                UnityEngine.Debug.Log(base64);
            }

            JNSimpleObjectModel result = null;
            using (var readerStream = new MemoryStream(serialized))
            using (var reader = new BsonReader(readerStream))
            {
                var serializer = new JsonSerializer();
                result = serializer.Deserialize<JNSimpleObjectModel>(reader);
            }

            // Logs only when deserialization produced an object.
            if (result != null)
            {
                UnityEngine.Debug.Log(result.StringValue);
            }
        }
    }
}
