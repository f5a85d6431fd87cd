/*
 * An immutable record pairing a numeric id with a name. Both values are validated in the
 * constructor and then only read through the getters, and ToString returns the name alone.
 */
using ComponentOwl.Core.Services.Update;

internal sealed class ComponentRecord
{
    private readonly int componentId;
    private readonly string componentName;
    public int ComponentId
    {
        get { return componentId; }
    }
    public string ComponentName
    {
        get { return componentName; }
    }
    public ComponentRecord(int id, string name)
    {
        global::Guard.IsTrue(License.IsValidEditionCode(id), Strings.a(0xA686));
        global::Guard.NotNullOrEmpty(name, Strings.a(0x9267));
        componentId = id;
        componentName = name;
    }
    public override string ToString()
    {
        return componentName;
    }
}
