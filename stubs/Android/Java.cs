// Stands in for the Java runtime types the app names (Java.Lang.Object and Java.Lang.Class).
namespace Java.Lang
{
    public class Object
    {
    }

    public sealed class Class : Object
    {
        public static Class FromType(System.Type type) => new Class();
    }
}
