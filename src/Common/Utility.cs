namespace talreZa.Commerce.App.Common;

public static class Utility
{
    // The callers' pixel bounds (829 x 1793 small, 1440 x 2688 medium) as screen diagonals at the
    // 537 dpi MainActivity measures with.
    private const double _smallScreenSizeInInches = 3.7;
    private const double _mediumScreenSizeInInches = 5.7;

    /// <summary>
    /// A size of 0 has not been measured yet (MainActivity measures after the App is built), so it
    /// counts as neither small nor medium.
    /// </summary>
    public static bool IsASmallDevice()
    {
        return App.ScreenSizeInInches > 0 && App.ScreenSizeInInches <= _smallScreenSizeInInches;
    }

    public static bool IsAMediumDevice()
    {
        return App.ScreenSizeInInches > 0 && App.ScreenSizeInInches <= _mediumScreenSizeInInches;
    }

    /// <summary>
    /// Android's native colour is an ARGB int.
    /// </summary>
    public static int ToNativeColor(this Color color)
    {
        return color.ToInt();
    }
}
