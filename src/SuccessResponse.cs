using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Sage.Messaging
{
    /// <summary>
    /// A successful response and its return parameters.
    /// </summary>
    public class SuccessResponse
    {
        public List<ReturnParam> ReturnParams { get; } = new List<ReturnParam>();

        /// <summary>
        /// The response as XML, one ReturnParam element a parameter.
        /// </summary>
        public string Xml
        {
            get
            {
                return new XElement("SuccessResponse", ReturnParams.Select(p => new XElement("ReturnParam",
                    new XAttribute("name", p.Name), new XAttribute("type", p.Type), p.Value))).ToString(SaveOptions.DisableFormatting);
            }
        }
    }

    /// <summary>
    /// A named, typed value of a response.
    /// </summary>
    public class ReturnParam
    {
        public ReturnParam(string name, string value, string type)
        {
            Name = name;
            Value = value;
            Type = type;
        }

        public string Name { get; }
        public string Value { get; }
        public string Type { get; }
    }
}
