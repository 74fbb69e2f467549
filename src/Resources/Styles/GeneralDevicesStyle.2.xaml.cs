namespace talreZa.Commerce.App.Resources.Styles
{
    public partial class GeneralDevicesStyle : ResourceDictionary
    {
        /// <summary>
        /// Created once and reused, so every consumer shares the same dictionary object.
        /// </summary>
        public static GeneralDevicesStyle SharedInstance { get; } = new GeneralDevicesStyle();
    }
}
