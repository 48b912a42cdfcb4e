using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web.Script.Serialization;

namespace JSON
{
    /// <summary>
    /// JSON text to and from objects, in the manner of JavaScript's JSON.parse and JSON.stringify.
    /// </summary>
    public static class JSon
    {
        /// <summary>
        /// Objects come back as DynamicJsonObject, arrays as object[], so members read with
        /// dynamic; numbers are int, long or decimal.
        /// </summary>
        public static dynamic parse(string json)
        {
            return DynamicJSon.DynamicJsonObject.Wrap(Serializer().DeserializeObject(json));
        }

        public static string stringify(object obj)
        {
            return Serializer().Serialize(obj);
        }

        private static JavaScriptSerializer Serializer()
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            serializer.RegisterConverters(new JavaScriptConverter[] { new DynamicJSon.DynamicJsonObject.Converter() });
            return serializer;
        }
    }
}

namespace DynamicJSon
{
    /// <summary>
    /// A JSON object whose members read as dynamic properties; a missing member reads as null.
    /// </summary>
    public class DynamicJsonObject : DynamicObject
    {
        private readonly IDictionary<string, object> _members;

        public DynamicJsonObject(IDictionary<string, object> members)
        {
            _members = members;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = _members.ContainsKey(binder.Name) ? Wrap(_members[binder.Name]) : null;
            return true;
        }

        internal static object Wrap(object value)
        {
            IDictionary<string, object> members = value as IDictionary<string, object>;
            if (members != null) return new DynamicJsonObject(members);
            if (value is ArrayList || value is object[])
                return ((IEnumerable)value).Cast<object>().Select(Wrap).ToArray();
            return value;
        }

        /// <summary>
        /// Serialises a DynamicJsonObject as its members.
        /// </summary>
        internal class Converter : JavaScriptConverter
        {
            public override IEnumerable<Type> SupportedTypes { get { return new[] { typeof(DynamicJsonObject) }; } }

            public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
            {
                return ((DynamicJsonObject)obj)._members;
            }

            public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
            {
                return new DynamicJsonObject(dictionary);
            }
        }
    }
}
