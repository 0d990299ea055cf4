/*
 * On start, serializes two instances of a nested class holding one public bool with Json.NET and
 * logs each as an error. The logged JSON reads {"a":true} and {"a":false}.
 */
using UnityEngine;


using System.Xml.Serialization;

using Newtonsoft.Json;


public class TestSerializable : MonoBehaviour {



	// Use this for initialization
	void Start () {

        TestJson();

    }

    void TestJson()
    {
        TestClass first = new TestClass();
        TestClass second = new TestClass();

        first.a = true;
        second.a = false;

        Debug.LogError(JsonConvert.SerializeObject(first));
        Debug.LogError(JsonConvert.SerializeObject(second));
    }


   


    [System.Serializable]
    class TestClass
    {
        public bool a;
    }
    
}
