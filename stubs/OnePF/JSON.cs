// Stand-in for OnePF.JSON, the small JSON helper class bundled with the OpenIAB (OnePF) billing plug-in.
using System.Collections.Generic;
using System.Text.Json;

namespace OnePF
{
    public class JSON
    {
        private readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        private string text = "{}";

        // Setting parses a JSON object; getting returns the text last set. Invalid JSON leaves no fields.
        public string serialized
        {
            get { return text; }
            set
            {
                text = value ?? "";
                fields.Clear();
                try
                {
                    using (JsonDocument doc = JsonDocument.Parse(text))
                    {
                        if (doc.RootElement.ValueKind != JsonValueKind.Object) return;
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            fields[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                                : p.Value.ValueKind == JsonValueKind.Null ? "" : p.Value.GetRawText();
                    }
                }
                catch (JsonException) { }
            }
        }

        // The value of key as a string ("" when missing); numbers, bools, arrays and objects as their JSON text.
        public string ToString(string key)
        {
            string v;
            return key != null && fields.TryGetValue(key, out v) ? v : "";
        }

        public override string ToString() { return text; }
    }
}
