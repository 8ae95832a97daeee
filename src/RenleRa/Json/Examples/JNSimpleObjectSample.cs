/*
 * Round-trips the same sample object through a JSON string with JsonConvert and logs the element
 * count of the restored IntList, which is 4 for the list set here.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Bson;


namespace RenleRa.Json.Examples
{
    public class JNSimpleObjectSample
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

            var json = JsonConvert.SerializeObject(simpleObject);
            var result = JsonConvert.DeserializeObject<JNSimpleObjectModel>(json);

            UnityEngine.Debug.Log(result.IntList.Count);
        }
    }
}
