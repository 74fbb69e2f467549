// Stands in for the Java runtime type the app names (Java.Lang.Object).
namespace Java.Lang
{
    public class Object
    {
    }
}
