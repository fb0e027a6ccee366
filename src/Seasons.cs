using System;

/// <summary>
/// Seasonal events, on or off by today's date.
/// </summary>
public static class Seasons
{
    public class Season
    {
        public bool active;

        /// <summary>
        /// A season from one day of the year to another, both included.
        /// </summary>
        public Season(int fromMonth, int fromDay, int toMonth, int toDay)
        {
            DateTime today = DateTime.UtcNow.Date;
            active = today >= new DateTime(today.Year, fromMonth, fromDay) && today <= new DateTime(today.Year, toMonth, toDay);
        }
    }

    public static Season Christmas = new Season(12, 1, 12, 31);

    /// <summary>
    /// Presents are the season's gifts while Christmas is on.
    /// </summary>
    public static bool usingPresents = Christmas.active;
}
