namespace DustinHorne.Json.Examples
{
    // The kind of sample object that the JSON sample writes and reads back.
    public enum JNObjectType
    {
        BaseClass,
        SubClass
    }
}
