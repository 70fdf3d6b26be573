// Stand-in for the game's extensible enums: values compare by their name, and registered names
// are listed in order, which gives each its Index.
using System.Collections.Generic;

public class ExtEnumType
{
    public readonly List<string> entries = [];
}

public class ExtEnum<T> where T : ExtEnum<T>
{
    public static readonly ExtEnumType values = new();
    public readonly string value;

    public ExtEnum(string value, bool register = false)
    {
        this.value = value;
        if (register && !values.entries.Contains(value)) values.entries.Add(value);
    }

    public int Index => values.entries.IndexOf(value);

    public void Unregister() => values.entries.Remove(value);

    public override string ToString() => value;
    public override bool Equals(object obj) => obj is ExtEnum<T> other && other.value == value;
    public override int GetHashCode() => value.GetHashCode();
    public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b) => a?.value == b?.value;
    public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b) => !(a == b);
}
