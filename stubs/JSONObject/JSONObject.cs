// Stand-in for the JSONObject plug-in: an object of named fields that the code builds for a
// socket event; its text is the JSON of the fields (written by Newtonsoft.Json).
using Newtonsoft.Json.Linq;

public class JSONObject
{
    readonly JObject m_Fields = new JObject();

    public JSONObject() { }

    public void AddField(string name, string value) { m_Fields[name] = value; }
    public void AddField(string name, int value) { m_Fields[name] = value; }
    public void AddField(string name, float value) { m_Fields[name] = value; }

    /// <summary>The fields as JSON text.</summary>
    public override string ToString() { return m_Fields.ToString(Newtonsoft.Json.Formatting.None); }
}
