namespace VellaTec.AndroidApp.Fragments
{
    /// <summary>
    /// The forecast tab position is cast to this, so the first three values follow the tab order.
    /// </summary>
    public enum ForecastChartType
    {
        Detailed = 0,
        ShortRange = 1,
        Long = 2,
        // The radar screen's names for the same charts.
        HourlyWeather = Detailed,
        WeeklyWesther = ShortRange,
        ShortRangeWeather = Long
    }
}
