/*
 * Weekdays numbered Monday 0 to Sunday 6, unlike Sunday-first System.DayOfWeek.
 */
namespace talreZa.Commerce.App.ViewModels;

public enum Day
{
    Monday = 0,
    Tuesday,
    Wednesday,
    Thursday,
    Friday,
    Saturday,
    Sunday
}
