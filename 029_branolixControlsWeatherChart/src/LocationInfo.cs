/*
 * Pairs a place's display name with the location the weather service takes; ToString shows only
 * the name.
 */
namespace branolix.Controls.WeatherChart
{
    public class LocationInfo
    {
        public string Name { get; set; }
        public string Location { get; set; }
        public override string ToString()
        {
            return Name;
        }
    }
}
