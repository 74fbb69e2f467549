// Stands in for the Android resource designer assembly: the class the app's Resource derives from.
namespace _Microsoft.Android.Resource.Designer
{
    public class ResourceConstant
    {
    }
}
