/*
 * Gives app code its Android resource identifiers by inheriting ResourceConstant's members.
 */
using _Microsoft.Android.Resource.Designer;

namespace talreZa.Commerce.App {
	/// <summary>
	/// The class body is empty, so every member comes from ResourceConstant.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("crema-generator", "0.2.38")]
	public class Resource : ResourceConstant {
	}
}
