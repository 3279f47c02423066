/*
 * Two samples round-trip the same JNSimpleObjectModel through Json.NET. JNSimpleObjectSample
 * serializes it to a JSON string and reads it back. JNBsonSample writes it as BSON into a memory
 * stream, logs those bytes as Base64, and then deserializes a new model from a second stream over
 * the same bytes. The model holds an int, a float, a string, a list of ints and a JNObjectType
 * value, and JNSubClassModel adds one more string.
 */
using System;
using System.IO;
using UnityEngine;

using System.Collections.Generic;

namespace DustinHorne.Json.Examples
{
    public class JNSimpleObjectSample
    {
        public void Sample()
        {
            JNSimpleObjectModel model = new JNSimpleObjectModel()
            {
                IntValue = 5,
                FloatValue = 4.98f,
                StringValue = "Simple Object",
                IntList = new List<int> { 4, 7, 25, 34 },
                ObjectType = JNObjectType.BaseClass
            };

            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(model);

            JNSimpleObjectModel newModel = Newtonsoft.Json.JsonConvert.DeserializeObject<JNSimpleObjectModel>(jsonString);
            // The list survives the round trip, so this logs 4 for the four values set above.
            Debug.Log(newModel.IntList.Count);
        }
    }

    public class JNBsonSample
    {
        public void Sample()
        {
            JNSimpleObjectModel model = new JNSimpleObjectModel()
            {
                IntValue = 5,
                FloatValue = 4.98f,
                StringValue = "Simple Object",
                IntList = new List<int> { 4, 7, 25, 34 },
                ObjectType = JNObjectType.BaseClass
            };

            // Declared outside both using blocks so the bytes captured while writing are still in
            // scope for the reading block below.
            byte[] encodedData = new byte[0];
            using (MemoryStream stream = new MemoryStream())
            {
                using (Newtonsoft.Json.Bson.BsonWriter writer = new Newtonsoft.Json.Bson.BsonWriter(stream))
                {
                    Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                    serializer.Serialize(writer, model);
                }

                // The bytes are copied only after the writer's using block has ended, so
                // everything it buffered has been written. MemoryStream.ToArray still works after
                // the stream is closed.
                encodedData = stream.ToArray();
                string base64 = Convert.ToBase64String(encodedData);
                Debug.Log(base64);
            }

            JNSimpleObjectModel newModel;

            // A fresh stream is opened over the captured bytes because the writing stream has
            // already been disposed.
            using (MemoryStream stream = new MemoryStream(encodedData))
            {
                using (Newtonsoft.Json.Bson.BsonReader reader = new Newtonsoft.Json.Bson.BsonReader(stream))
                {
                    Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                    newModel = serializer.Deserialize<JNSimpleObjectModel>(reader);
                }
            }

            // Checks for a null result before reading a property from it.
            if (newModel != null)
            {
                Debug.Log(newModel.StringValue);
            }
        }
    }

    public class JNSimpleObjectModel
    {
        public int IntValue { get; set; }
        public float FloatValue { get; set; }

        public string StringValue { get; set; }

        public List<int> IntList { get; set; }

        public JNObjectType ObjectType { get; set; }
    }

    public class JNSubClassModel : JNSimpleObjectModel
    {
        /// <summary>
        /// Adds one string on top of every field inherited from JNSimpleObjectModel.
        /// </summary>
        public string SubClassStringValue { get; set; }
    }
}
